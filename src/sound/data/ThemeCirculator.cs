/*
 * Counts how often each music theme has played and stores the counts as JSON in PlayerPrefs, so
 * the counts persist between sessions. Loading either restores the saved counts or starts every
 * given theme at zero. When more themes are given than were saved, the missing ones are merged in.
 * Each IncTheme call and each merge writes the counts back immediately.
 */
using System;
using System.Linq;
using UnityEngine;
using Utilities;

namespace sound.data
{
    [Serializable]
    public class ThemeCirculator
    {
        public ThemeCirculatorItem[] themeUsed;
        
        public ThemeCirculator(ThemeSoundKey[] thms) =>
            themeUsed = thms.Select(t => new ThemeCirculatorItem(t)).ToArray();

        public void IncTheme(ThemeSoundKey themeSoundKey)
        {
            // First throws if the key is not among the tracked themes.
            var theme = themeUsed.First(v => v.soundKey == themeSoundKey);
            theme.timesUsed += 1;
            // Once any count reaches 1000, every count drops by 1000 and the gaps between themes
            // are kept. For example 1000, 998 and 990 become 0, -2 and -10.
            if (theme.timesUsed >= 1000)
            {
                foreach (var th in themeUsed) th.timesUsed -= 1000;
            }
            SaveCirculator();
        }

        public static ThemeCirculator LoadCirculator(ThemeSoundKey[] generalThemes)
        {
            // A fresh circulator is not saved here; the first save happens on IncTheme.
            if (!PlayerPrefs.HasKey("Music_Theme_Circulator")) return new ThemeCirculator(generalThemes);
            var loadedCirculator = JsonUtility.FromJson<ThemeCirculator>(PlayerPrefs.GetString("Music_Theme_Circulator"));
                            
            Debug.Log($"{"Load".Col(ClrUtil.Alpharius)} Music themes played so far: \n" +
                      loadedCirculator.themeUsed
                          .Select(tu => $"[{tu.soundKey}]: {tu.timesUsed}").Print("\n")
            );
            
            Debug.Log($"General themes length: {generalThemes.Length}, loaded themes: {loadedCirculator.themeUsed.Length}");
            // Themes are merged only when the given list is longer than the saved one, so a list
            // of the same length with different keys adds nothing.
            if (generalThemes.Length > loadedCirculator.themeUsed.Length)
            {
                loadedCirculator.TryAddThemes(generalThemes);
            }

            return loadedCirculator;
        }

        private void TryAddThemes(ThemeSoundKey[] generalThemes)
        {
            Debug.Log("Try Add Themes: "+ generalThemes.Print("\n"));
            // New themes start at the lowest existing count, so they join level with the
            // least-played theme rather than at zero.
            var minAmt = themeUsed.Min(v => v.timesUsed);
            var themeMatch = themeUsed.ToList();
            foreach (var gt in generalThemes)
            {
                if(!themeMatch.Any(th => th.soundKey == gt))
                {
                    themeMatch.Add(new ThemeCirculatorItem(gt, minAmt));
                }
            }

            themeUsed = themeMatch.ToArray();
            SaveCirculator();
        }

        private void SaveCirculator()
        {
            Debug.Log($"{"Save".Col(ClrUtil.Beige)} Music themes played so far: \n" +
                      themeUsed
                          .Select(tu => $"[{tu.soundKey}]: {tu.timesUsed}").Print("\n")
            );
            
            // JsonUtility serializes the public themeUsed array, which is the only data written
            // under this key.
            PlayerPrefs.SetString("Music_Theme_Circulator", JsonUtility.ToJson(this));
        }
    }
    
    [Serializable]
    public class ThemeCirculatorItem
    {
        public ThemeSoundKey soundKey;
        public int timesUsed;

        public ThemeCirculatorItem(ThemeSoundKey thm, int minAmt = 0)
        {
            soundKey = thm;
            timesUsed = minAmt;
        }
    }
}
