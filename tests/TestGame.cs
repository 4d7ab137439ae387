using System;
using System.IO;
using core;
using host;
using UnityEngine;
using UnityEngine.SceneManagement;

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
    }
}
