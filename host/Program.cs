// The start: does the engine's part for the boot scene and no more. It creates the boot scene's objects
// with the values the scene gives them, runs frames until the game has loaded its data and prefabs,
// created its managers and loaded the next scene, and prints what happened.
using System;
using System.Linq;
using core;
using general.managers;
using general.managers.prefabs;
using sound;
using TMPro;
using ui.common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace host
{
    public static class Program
    {
        /// <summary>
        /// Frame cap for the boot. With the fixed 1/60 s step passed to each frame, 3000 frames is
        /// 50 s of game time before the boot counts as failed.
        /// </summary>
        private const int MaxFrames = 3000;

        public static int Main()
        {
            // Engine logging is on only when GAME_LOG is exactly "1"; an unset variable or any
            // other value, such as "true", leaves it off.
            Debug.unityLogger.logEnabled = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
            try
            {
                BootScene.Create();
                int frames = 0;
                // Stops at the first of three outcomes: the main menu scene is active, the cap is
                // reached, or the engine loop has recorded an exception. The checks below tell
                // them apart, testing exceptions first and then a missing scene change.
                while (SceneManager.GetActiveScene().name != GlobalValues.MAIN_MENU_SCENE && frames < MaxFrames && !EngineLoop.Exceptions.Any())
                {
                    EngineLoop.Frame(1f / 60f);
                    frames++;
                }
                // Only the first recorded exception is printed; any later ones go unreported.
                if (EngineLoop.Exceptions.Any())
                {
                    Console.Error.WriteLine("Boot failed: " + EngineLoop.Exceptions[0]);
                    return 1;
                }
                // Reached when the cap ran out without any recorded exception.
                if (SceneManager.GetActiveScene().name != GlobalValues.MAIN_MENU_SCENE)
                {
                    Console.Error.WriteLine($"Boot failed: no scene change within {MaxFrames} frames.");
                    return 1;
                }

                // Success path: the main menu scene is active and no exception was recorded. The
                // lines below only read state and print it.
                Console.WriteLine($"Booted in {frames} frames ({Time.time:F2} s of game time).");
                Console.WriteLine($"Version text: {BootScene.VersionText.text}");
                Console.WriteLine($"Progress fill: {BootScene.Fill:F2}");
                Console.WriteLine($"Data prefabs loaded: {DataPrefabManager.I.isLoaded} ({DataPrefabManager.I.amt})");
                Console.WriteLine($"Prefabs loaded: {PrefabManager.I.isLoaded} ({PrefabManager.I.amt})");
                Console.WriteLine($"Material prefabs loaded: {MaterialPrefabManager.I.isLoaded} ({MaterialPrefabManager.I.amt})");
                Console.WriteLine($"Forge recipes: {DataPrefabManager.I.forgeRecipes.Recipes.Length}, workbench recipes: {DataPrefabManager.I.workbenchRecipes.Recipes.Length}, building plans: {DataPrefabManager.I.buildingPlanStorage.BuildingPlans.Length}");
                Console.WriteLine($"Managers: mining {GameManager.MiningProcess != null}, craft {GameManager.CraftProcess != null}, world {GameManager.WorldManager != null}, building {BuildingManager.I != null}, power {PowerManager.I != null}");
                Console.WriteLine($"Save folder: {Application.persistentDataPath}");
                Console.WriteLine($"Scene loaded: {SceneManager.GetActiveScene().name}");
                return 0;
            }
            catch (Exception ex)
            {
                // Exceptions thrown directly in Main, for example by BootScene.Create, or by the
                // report lines when a manager instance is null, also end with exit code 1 and the
                // full exception text.
                Console.Error.WriteLine("Boot failed: " + ex);
                return 1;
            }
        }
    }
}
