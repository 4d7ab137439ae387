/*
 * Keeps JSON-wrapped arrays of values in PlayerPrefs under fixed keys. It is used for the list of
 * warning toggle keys.
 */
using System.Linq;
using UnityEngine;
using Utilities.tools;

namespace general.managers.saves.data
{
    public static class SaveManager
    {
        /// <summary>
        /// The stored array is read, extended and written back as a whole. Duplicates are appended
        /// again.
        /// </summary>
        static void AddToPlayerPrefs<T>(string key, T value)
        {
            if (PlayerPrefs.HasKey(key))
            {
                var appendedList = ReadArray<T>(key).items.ToList();
                appendedList.Add(value);
                PlayerPrefs.SetString(key, new WrapArray<T>(appendedList).ToJson());
            }
            else PlayerPrefs.SetString(key, new WrapArray<T>(value).ToJson());
        }

        static WrapArray<T> ReadArray<T>(string key)
        {
            // If the key is absent, the result is default(WrapArray<T>).
            WrapArray<T> res = default;
            if (PlayerPrefs.HasKey(key)) res = PlayerPrefs.GetString(key).FromJson<WrapArray<T>>(); 
            return res;
        }

        public static void WarningTogglesAdd(string toggleKey)
        {
            AddToPlayerPrefs("Warning Toggles", toggleKey);
        }

        public static string[] WarningTogglesRead()
        {
            // Reads the toggle keys previously stored by WarningTogglesAdd.
            return ReadArray<string>("Warning Toggles").items;
        }
    }
}
