using System;
using System.Linq;
using core;
using sound;
using TMPro;
using ui.common;
using UnityEngine;

namespace host
{
    /// <summary>
    /// The boot scene's objects with the values the scene gives them: the theme player, the canvas with the
    /// version text and the progress bar, and the GameManager with the two scene names.
    /// </summary>
    public static class BootScene
    {
        public static TMP_Text VersionText { get; private set; }
        public static RectTransform ProgressFill { get; private set; }

        /// <summary>The progress bar's fill, 0 to 1, read from its width (ProgFillMb's 10 to 100).</summary>
        public static float Fill => Mathf.InverseLerp(10, 100, ProgressFill.sizeDelta.x);

        public static GameManager Create()
        {
            var themes = new GameObject("ThemePlayer");
            themes.SetActive(false);
            Inspector.Set(themes.AddComponent<ThemePlayer>(), "generalThemes",
                Enum.GetValues(typeof(ThemeSoundKey)).Cast<ThemeSoundKey>().Where(k => k != ThemeSoundKey.None).ToArray());
            themes.SetActive(true);

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            VersionText = Child("Version", canvas.transform).gameObject.AddComponent<TextMeshProUGUI>();
            var bar = Child("ProgressBar", canvas.transform);
            ProgressFill = Child("Fill", Child("Back", bar));
            ProgressFill.gameObject.SetActive(false);
            var fill = ProgressFill.gameObject.AddComponent<ProgFillMb>();
            ProgressFill.gameObject.SetActive(true);

            var go = new GameObject("GameManager");
            go.SetActive(false);
            var gm = go.AddComponent<GameManager>();
            Inspector.Set(gm, "verText", VersionText);
            Inspector.Set(gm, "fillImg", fill);
            Inspector.Set(gm, "loadSceneOnCompletion", GlobalValues.MAIN_MENU_SCENE);
            Inspector.Set(gm, "loadSceneFirstTime", GlobalValues.MAIN_GAME_SCENE);
            go.SetActive(true);
            return gm;
        }

        private static RectTransform Child(string name, Transform parent)
        {
            var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            return rt;
        }
    }
}
