using UnityEngine;

namespace CreatorUtility
{
    public static class TextUtilities
    {
        public static string ColText(string text, Color color) => $"<color=#{ColorHex(color)}>{text}</color>";

        private static string ColorHex(Color32 c) => $"{c.r:X2}{c.g:X2}{c.b:X2}";
    }
}
