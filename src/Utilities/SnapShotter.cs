/*
 * Captures a camera's render target as a texture or as PNG bytes. TakeSnapShot relies on GrabSnap,
 * which reads the pixels, optionally shows them on a UI image, and encodes them. The bytes reach
 * disk only when GrabSnap succeeds. GrabSnapTex returns the texture without encoding it.
 */
using UnityEngine;
using Unity.Mathematics;
using UnityEngine.UI;
using System.IO;
using System;

namespace Utilities
{
    public class SnapShotter
    {
        public static void TakeSnapShot(Camera tCam, Image dbgImg = null, string filePath = null, string fileName = "Screen1", Action<string> onSuccessPath = null) 
        {
            if (string.IsNullOrEmpty(filePath))
                filePath = $"C:/Users/{System.Environment.UserName}/Pictures";

            byte[] bytes;
            
            // GrabSnap returns false with an empty array when the camera has no target texture, so
            // nothing is written and the callback is skipped.
            if (GrabSnap(tCam, out bytes, dbgImg))
            {
                var outPath = $"{filePath}{Util.Sep}{fileName}.png";
                Debug.Log($"Bytes out: {bytes.Length}");
                File.WriteAllBytes(outPath, bytes);
                // The callback gets the folder, not the full file path.
                onSuccessPath?.Invoke(filePath);
            }
        }

        public static bool GrabSnap(Camera tCam, out byte[] bytes, Image dbgImg = null)
        {
            var RT = tCam.targetTexture;

            if (!RT) 
            {
                Debug.LogError($"SnapShotter camera {Ext.Col(tCam, System.Drawing.Color.CornflowerBlue)} has no target texture!");
                bytes = new byte[0];
                return false;
            }

            var tex2d = new Texture2D(RT.width, RT.height);

            // ReadPixels copies from the active render texture, so the target is made active
            // before the read.
            RenderTexture.active = RT; 
            tex2d.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0); 
            tex2d.Apply();

            if (dbgImg != null)
            {
                Sprite newSprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one * .5f);
                dbgImg.sprite = newSprite;
            }

            tex2d.EncodeToPNG();
            bytes = tex2d.EncodeToPNG();
            // A texture no image shows is released once encoded.
            if (dbgImg == null)
                UnityEngine.Object.Destroy(tex2d);

            Debug.Log($"Bytes: {bytes.Length}");
            return true;
        }

        /// <summary>
        /// The returned texture is not destroyed here and stays with the caller.
        /// </summary>
        public static Texture2D GrabSnapTex(Camera tCam, Image dbgImg = null)
        {
            var RT = tCam.targetTexture;

            var tex2d = new Texture2D(RT.width, RT.height);

            RenderTexture.active = RT;
            tex2d.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0);
            tex2d.GetPixels32();
            tex2d.Apply();

            return tex2d;
        }
    }
}
