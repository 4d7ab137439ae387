/*
 * Boots the game through TestGame and checks what a finished boot leaves behind: one GameManager
 * held as the singleton, the main menu scene active, the three prefab managers loaded, the boot
 * screen full with its version text, the gameplay managers created and the save data folder on
 * disk. The second test adds another GameManager after boot and checks that it removes itself
 * within one frame while the first survives. Both tests share the "Game" collection, so they run
 * one at a time over the same static managers.
 */
using core;
using general.managers;
using general.managers.prefabs;
using host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class BootTests
    {
        [Fact]
        public void BootLoadsDataCreatesManagersAndOpensTheMenu()
        {
            var manager = TestGame.Boot();
            Assert.Same(manager, GameManager.Instance);
            Assert.Equal(GlobalValues.MAIN_MENU_SCENE, SceneManager.GetActiveScene().name);
            // All three loaded flags must be true at once, so a manager that finishes loading
            // later than the others fails this line.
            Assert.True(DataPrefabManager.I.isLoaded && PrefabManager.I.isLoaded && MaterialPrefabManager.I.isLoaded);
            Assert.NotNull(PrefabManager.I.backpackUi);
            Assert.NotNull(MaterialPrefabManager.I.blueprint);
            Assert.Equal(1f, BootScene.Fill);
            Assert.Equal("ver. " + Application.version, BootScene.VersionText.text);
            Assert.NotEmpty(DataPrefabManager.I.forgeRecipes.Recipes);
            Assert.NotNull(GameManager.MiningProcess);
            Assert.NotNull(GameManager.CraftProcess);
            Assert.NotNull(GameManager.WorldManager);
            Assert.NotNull(CraftManager.I);
            Assert.NotNull(PowerManager.I);
            Assert.NotNull(BuildingManager.I);
            Assert.NotNull(UiManager.ResIconSheet);
            Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(TestGame.SaveFolder, "saveData")));
            // EngineLoop.Exceptions gathers what was thrown during the frames it ran, so a boot
            // that passes every check but throws along the way still fails here.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASecondGameManagerDestroysItself()
        {
            var first = TestGame.Boot();
            var second = new GameObject("GameManager 2").AddComponent<GameManager>();
            EngineLoop.Frame();
            // Unity's overloaded equality reports a destroyed object as null even though the C#
            // reference is still held, which is how the removal is seen.
            Assert.True(second == null);
            Assert.Same(first, GameManager.Instance);
            Assert.True(first);
        }
    }
}
