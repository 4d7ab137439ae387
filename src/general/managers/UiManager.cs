/*
 * A singleton that caches screen size and the resource icon sheet. It also stores top and bottom
 * safe-area paddings, converted to reference UI units with a 10-unit margin.
 */
using data.scriptable;
using general.managers.prefabs;
using UnityEngine;

namespace general.managers
{
    public class UiManager
    {
        public readonly float PadT;
        public readonly float PadB;

        public static bool Inited => _inited;

        private static bool _inited;
        public static ResourceIconSheet ResIconSheet;
        public static float ScreenW, ScreenH;

        public static UiManager I;
        
        public UiManager()
        {
            if(I != null)
                return;
            
            ScreenH = UnityEngine.Screen.height;
            ScreenW = UnityEngine.Screen.width;
            ResIconSheet = DataPrefabManager.I.resourceIconSheet;
            
            I = this;
            ScreenW = UnityEngine.Screen.width;
            ScreenH = UnityEngine.Screen.height;
            var ds = UnityEngine.Screen.safeArea;
            // Safe area y is measured from the bottom, so the top inset is screen height minus
            // yMax.
            var padT = UnityEngine.Screen.height - UnityEngine.Screen.safeArea.yMax;
            PadT = FromReal(padT) + 10f;
            var padB = UnityEngine.Screen.safeArea.yMin;
            PadB = FromReal(padB) + 10f;
            Debug.Log($"UI PadB: {PadB}, PadT: {PadT}");
            
            
        }

        /// <summary>
        /// When height/width is at most 16/9, pixels scale by 640/height; otherwise they scale by
        /// 360/width. For example, on a 1080x2400 screen a 120-pixel inset becomes 40, so PadT is
        /// 50.
        /// </summary>
        public float FromReal(float value)
        {
            if ( UnityEngine.Screen.height / (float) UnityEngine.Screen.width <= 1.7777777777777777)
            {
                return   value * 640f / UnityEngine.Screen.height;
            }

            
            return  value * 360 / UnityEngine.Screen.width;
        }
            

    }
}
