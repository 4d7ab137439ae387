using System;
using System.Collections;
using System.IO;
using System.Reflection;
using core;
using core.ui;
using general.managers.saves;
using host;
using logic;
using ui.gameInterface;
using ui.gameInterface.inventory;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>Boots the game once per test run, as the start does, over a temporary save folder.</summary>
    public static class TestGame
    {
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        private static GameManager _manager;

        public static GameManager Boot()
        {
            if (_manager) return _manager;
            Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, SaveFolder);
            Debug.unityLogger.logEnabled = false;
            _manager = BootScene.Create();
            if (!EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GlobalValues.MAIN_MENU_SCENE, 3000))
                throw new InvalidOperationException("The boot did not reach the menu scene.");
            return _manager;
        }

        /// <summary>The HUD canvas as the main scene holds it (tracker, UI and notice canvases, the footer with its build and
        /// backpack buttons), handed the player's backpack as the player does (byPlayer: left to the scene's player).</summary>
        public static (GameCanvasScript, VirtualBackpackBase, PlayerBackpack) Hud(bool byPlayer = false)
        {
            var go = new GameObject("GameCanvas", typeof(RectTransform), typeof(Canvas));
            go.SetActive(false);
            var ui = Child("UiCanvas", go.transform);
            var button = Child("BackpackBtn_Act", Child("Footer_Screen", Child("Footer", ui)));
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<Toggle>();
            for (int i = 1; i <= 4; i++) Child($"F_{i}", button).gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<BackPackButtonIndicator>();
            var build = Child("BuildBtn_Act", button.parent);
            build.gameObject.AddComponent<Toggle>();
            build.gameObject.AddComponent<FooterBuildButton>();
            var hud = go.AddComponent<GameCanvasScript>();
            Inspector.Set(hud, "trackerCanvas", Child("TrackerCanvas", go.transform));
            Inspector.Set(hud, "uiCanvas", ui);
            Inspector.Set(hud, "noticeCanvas", Child("NoticeCanvas", go.transform));
            go.SetActive(true);
            if (byPlayer) return (hud, null, null);
            var player = new VirtualBackpack(10, 1f, "Player's Backpack");
            hud.LateInit(player);
            return (hud, player, ui.GetComponentInChildren<PlayerBackpack>());
        }

        public static Transform Child(string name, Transform parent)
        {
            var t = new GameObject(name, typeof(RectTransform)).transform;
            t.SetParent(parent, false);
            return t;
        }

        /// <summary>The save system's containers read anew from the save folder, after the save loop has written.</summary>
        public static void ReloadSaves()
        {
            EngineLoop.Frame();
            const BindingFlags s = BindingFlags.NonPublic | BindingFlags.Static;
            ((IList)typeof(SaveSystem).GetField("_saveDatas", s).GetValue(null)).Clear();
            typeof(SaveSystem).GetMethod("AddSaveMarkings", s).Invoke(null, null);
        }
    }
}
