/*
 * Reads a camera's render target into a new texture, optionally shows it on a UI image as a
 * sprite, and saves it as a PNG, defaulting to the user's Pictures folder.
 */
using UnityEngine;
using Unity.Mathematics;
using UnityEngine.UI;
using System.IO;

namespace Utilities
{
	public static class Graph
	{
		public static void TakeSnapShot(Camera tCam, Image dbgImg = null, string filePath = null, string fileName = "Screen1")
		{
			var RT = tCam.targetTexture;
			if (string.IsNullOrEmpty(filePath))
				filePath = $"C:/Users/{System.Environment.UserName}/Pictures";
			var tex2d = new Texture2D(RT.width, RT.height);

			// ReadPixels copies from the active render texture, so the camera's target must be
			// made active first.
			RenderTexture.active = RT;
			tex2d.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0);
			tex2d.GetPixels32();
			tex2d.Apply();

			Sprite newSprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one * .5f);

			if (dbgImg != null)
				dbgImg.sprite = newSprite;

			byte[] bytes = tex2d.EncodeToPNG();
			// A texture no image shows is released once encoded.
			if (dbgImg == null)
				Object.Destroy(tex2d);

			File.WriteAllBytes(filePath + "/" + fileName + ".png", bytes);

		}
	}
}
