/*
 * Forwards the text and colour to the string extension Col and returns its result unchanged.
 */
using UnityEngine;
using Utilities;

namespace CreatorUtility
{
    public static class TextUtilities
    {
        public static string ColText(string text, Color color) => text.Col(color);
    }
}
