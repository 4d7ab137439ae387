/*
 * Shared helpers for SaveSysContainer. Each one edits a typed dictionary and then rebuilds the
 * matching pair array in place through ref.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;
using Utilities.tools;

namespace general.managers.saves.data
{
    public static class SaveSysContainerProcessor
    {
        public static void SetValue<T>(Dictionary<string, T> dict, ref Pair<string, T>[] values, string valueKey, T val)
        {
            // The dictionary parameter is passed by value, so a dictionary created here is visible
            // only inside this call.
            if (dict == null) dict = new Dictionary<string, T>();

            dict[valueKey] = val;
            // The logged value is cut to at most 20 characters, for example
            // "abcdefghijklmnopqrstuvwxyz" becomes "abcdefghijklmnopqrst".
            string dt = val.ToString();
            Debug.Log($"Set value {dt.Substring(0, Mathf.Min(20, dt.Length))}" +
                      $" to [{valueKey}] of following Keys:\n{dict.Keys.Print("\n")}");
            // The array is rebuilt from the whole dictionary, so it always mirrors every key after
            // the write.
            values         = dict.Select(v => new Pair<string, T>(v.Key, v.Value)).ToArray();
        }
        
        public static void RemoveValue<T>(Dictionary<string, T> dict, ref Pair<string, T>[] values, string valueKey)
        {
            if (dict == null) dict = new Dictionary<string, T>();

            dict.Remove(valueKey);
            values = dict.Select(v => new Pair<string, T>(v.Key, v.Value)).ToArray();
        }
    }
}
