using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities.tools;
using Object = UnityEngine.Object;

namespace Utilities
{
    /// <summary>
    /// General extension helpers: rich-text colouring for logs, printing of collections, the
    /// engine's null check, list and dictionary shortcuts, and child lookups by name.
    /// </summary>
    public static class Ext
    {
        public static string Col(this object obj, Color color) =>
            $"<color=#{ColorUtilityHex(color)}>{obj}</color>";

        public static string Col(this object obj, System.Drawing.Color color) =>
            $"<color=#{color.R:X2}{color.G:X2}{color.B:X2}>{obj}</color>";

        private static string ColorUtilityHex(Color32 c) => $"{c.r:X2}{c.g:X2}{c.b:X2}";

        public static string ColBool(this bool b) => b.Col(b ? Color.green : Color.red);

        /// <summary>
        /// Joins the items' text with sep; a null sequence prints as "null".
        /// </summary>
        public static string Print<T>(this IEnumerable<T> items, string sep) =>
            items == null ? "null" : string.Join(sep, items.Select(i => i?.ToString() ?? "null"));

        /// <summary>
        /// True for a null reference and, as the engine counts it, for a destroyed object.
        /// </summary>
        public static bool IsNull(this object obj) => obj == null || obj is Object o && o == null;

        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        public static V GetOrNull<K, V>(this IDictionary<K, V> dict, K key) =>
            key != null && dict.TryGetValue(key, out var v) ? v : default;

        /// <summary>
        /// Adds the item only if the list does not hold it yet; says whether it was added.
        /// </summary>
        public static bool TryAdd<T>(this List<T> list, T item)
        {
            if (list.Contains(item)) return false;
            list.Add(item);
            return true;
        }

        public static bool TryRemove<T>(this List<T> list, T item) => list.Remove(item);

        public static bool Approx(this float a, float b) => Mathf.Approximately(a, b);

        public static T Random<T>(this IEnumerable<T> items)
        {
            var arr = items.ToArray();
            return arr[UnityEngine.Random.Range(0, arr.Length)];
        }

        public static Transform FindTransform(this Transform tf, string name) => TransformUtilities.FindTransform(name, tf);

        /// <summary>
        /// The component T on the first object named name under tf (tf itself included), or null.
        /// </summary>
        public static T FindComponentChild<T>(this Transform tf, string name)
        {
            var found = tf.FindTransform(name);
            return found == null ? default : found.GetComponent<T>();
        }

        public static T[] FindComponents<T>(this Transform tf, params string[] names) =>
            names.Select(tf.FindComponentChild<T>).ToArray();

        /// <summary>
        /// Destroys every child of tf.
        /// </summary>
        public static void Clear(this Transform tf)
        {
            foreach (Transform child in tf) Object.Destroy(child.gameObject);
        }

        public static void Enable(this CanvasGroup cg, bool on = true)
        {
            cg.alpha = on ? 1 : 0;
            cg.interactable = on;
            cg.blocksRaycasts = on;
        }

        public static Dictionary<K, V> ToDictionary<K, V>(this IEnumerable<Pair<K, V>> pairs) =>
            pairs.ToDictionary(p => p.a, p => p.b);

        public static void ForEach<T>(this T[] items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        /// <summary>
        /// Scales the colour's brightness by factor (0 is black, 1 unchanged); alpha is kept.
        /// </summary>
        public static Color Darker(this Color c, float factor) => new(c.r * factor, c.g * factor, c.b * factor, c.a);

        public static string ToJson<T>(this T obj) => JsonUtility.ToJson(obj);
    }
}
