using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using core.ui;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using general.managers.saves.data;
using logic;
using logic.crafting.data;
using TMPro;
using ui.gameInterface;
using ui.gameInterface.inventory;
using ui.inventory;
using ui.trackers.nodes;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.tools;
using world.building.data;
using world.data;
using world.land.environment;
using world.land.environment.craft;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Backpacks, the storage chest and its transfers, the footer's backpack button, and the saved game.</summary>
    [Collection("Game")]
    public class BackpackTests
    {
        [Fact]
        public void BackpacksTakeItemsInAndOutAndReportThem()
        {
            TestGame.Boot();
            var bp = new VirtualBackpack(10, 1f);
            int total = -1;
            float fill = -1;
            var values = new List<(ResMatType, int)>();
            var deltas = new List<(ResMatType, int)>();
            bp.events.OnAmountSub(v => total = v);
            bp.events.OnFillSub(v => fill = v);
            bp.events.OnValueSub(values.Add);
            bp.events.OnDeltaSub(deltas.Add);

            bp.AddItem(ResMatType.BasicMetal, 3);
            bp.AddItem(ResMatType.Glass, 5);
            bp.RemoveItem(ResMatType.BasicMetal, 3);
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.Glass] = 5 }, bp.resItems);
            Assert.Equal((5, 5, 0.5f), (bp.CurrentAmount(), bp.GetFreeSpace(ResMatType.Cement), bp.CurrentFill()));
            Assert.Equal((5, 0.5f), (total, fill));
            Assert.Equal(new[] { (ResMatType.BasicMetal, 3), (ResMatType.Glass, 5), (ResMatType.BasicMetal, 0) }, values);
            Assert.Equal(new[] { (ResMatType.BasicMetal, 3), (ResMatType.Glass, 5), (ResMatType.BasicMetal, -3) }, deltas);
            Assert.True(bp.CanAcquire());
            bp.AddItem(ResMatType.Glass, 5);
            Assert.False(bp.CanAcquire());

            // A construction site's backpack takes only the recipe's materials, as many as are neither built in nor held.
            var site = new VirtualBackpackTypeLimited(new[] { new RecipeComponent(ResMatType.Cement, 4) }, 4, 0f, "Issue5_Site");
            Assert.Equal((4, 0), (site.GetFreeSpace(ResMatType.Cement), site.GetFreeSpace(ResMatType.Glass)));
            site.AddItem(ResMatType.Cement, 3);
            Assert.Equal(1, site.GetFreeSpace(ResMatType.Cement));
            site.RemoveItem(ResMatType.Cement);
            Assert.Equal(1, site.GetFreeSpace(ResMatType.Cement));
            site.AddItem(ResMatType.Cement, 2);
            Assert.Equal(0, site.GetFreeSpace(ResMatType.Cement));
            // Emptied, the next item counts as an addition and leaves the recipe's allowance as it is.
            site.Clear();
            site.AddItem(ResMatType.Cement);
            Assert.Equal(2, site.GetFreeSpace(ResMatType.Cement));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASecondStartRestoresTheSavedGame()
        {
            TestGame.Boot();
            SaveSystem.playerBackpackContent = "";
            var chest = new VirtualBackpackWithName(20, 0, "Chest", "Issue5_SavedChest");
            chest.AddItem(ResMatType.Glass, 4);
            var panel = Object.Instantiate(PrefabManager.I.backpackUi);
            var player = new VirtualBackpack(10, 1f);
            panel.SetBackPack(player);
            player.AddItem(ResMatType.BasicMetal, 2);

            SaveSystem.testMap = "{\"map\":5}";
            SaveSystem.collectedItems = 3;
            SaveSystem.SetResNodeValues(new int2(1, 2), new int2(3, 4), 7, "Issue5_Res");
            SaveSystem.levelResourceList = SaveSystem.levelResourceList.Append("Issue5_Res").ToList();
            var forgeGo = new GameObject("Issue5 Forge");
            forgeGo.SetActive(false);
            var forge = Inspector.Set(forgeGo.AddComponent<SmelterCraftingMachine>(), "machineTag", "Issue5_Forge");
            forgeGo.SetActive(true);
            forge.SwitchMachine(true);
            SaveSystem.levelBuildingList = SaveSystem.levelBuildingList.Append("Issue5_Build").ToList();
            var at = new Pair<int2, int2>(new int2(5, 5), new int2(0, 1));
            SaveSystem.SetConstructionState("Issue5_Build",
                new ConstructionState("site", at.a, at.b, false, 0.5f, new RecipeComponent(ResMatType.Cement, 2)), at);
            EngineLoop.Frame();
            string Saved(string key) => File.ReadAllText(Path.Combine(TestGame.SaveFolder, "saveData", $"TestSave_{key}.json"));
            Assert.Contains("Issue5_SavedChest", Saved("Backpacks"));
            Assert.Contains("PlayerBackpackContent1", Saved("General"));

            // A second start over the same folder: the save system reads its containers anew, no backpack is registered.
            ((IDictionary)typeof(BackpackStorageManager).GetField("_vbpDict", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null)).Remove("Issue5_SavedChest");
            TestGame.ReloadSaves();

            chest = new VirtualBackpackWithName(20, 0, "Chest", "Issue5_SavedChest");
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.Glass] = 4 }, chest.resItems);
            var panel2 = Object.Instantiate(PrefabManager.I.backpackUi);
            player = new VirtualBackpack(10, 1f);
            panel2.SetBackPack(player);
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.BasicMetal] = 2 }, player.resItems);
            Assert.Equal(1, panel2.transform.FindTransform("Grid").childCount);

            Assert.Equal("{\"map\":5}", SaveSystem.testMap);
            // A value set after the reload writes the container with the values it read: none is lost.
            SaveSystem.testMap = "{\"map\":6}";
            TestGame.ReloadSaves();
            Assert.Equal((3, "{\"map\":6}"), (SaveSystem.collectedItems, SaveSystem.testMap));
            // A value is handed out as the type asked for.
            var box = new SaveContainerSingle<int>("Issue25_Box");
            box.SetV("a", 5);
            Assert.Equal(5L, box.GetV<long>("a"));
            Assert.Equal(new[] { 5L }, box.GetVs<long>());
            var layer = typeof(SaveSystem).GetMethod("GetResNodeValues", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "Issue5_Res", "ZeroLevel" });
            var node = ((Array)layer.GetType().GetField("nodeAmounts").GetValue(layer)).GetValue(0);
            Assert.Equal(7, node.GetType().GetField("currAmt").GetValue(node));
            var craft = SaveSystem.GetInterItemState<CraftMachineState>("Issue5_Forge", SaveSystemKeys.CraftForges);
            Assert.True(craft.isOn);
            Assert.Equal(forge.currRecipe.id, craft.curRecipeId);
            var site = SaveSystem.GetConstructionState("Issue5_Build", at);
            Assert.Equal(("site", 0.5f, 2), (site.id, site.currentItemProgress, site.builtInResources[0].amount));

            Object.Destroy(panel.gameObject);
            Object.Destroy(panel2.gameObject);
            Object.Destroy(forgeGo);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheStorageChestGivesTakesAndThrows()
        {
            TestGame.Boot();
            SaveSystem.playerBackpackContent = "";
            SaveSystem.warningToggles.Remove(nameof(SaveSystem.WarningToggleAction.DropItemOnGround));
            var (hud, player, panel) = TestGame.Hud();
            player.AddItem(ResMatType.BasicMetal, 5);
            var chestGo = new GameObject("Chest");
            chestGo.SetActive(false);
            var chest = chestGo.AddComponent<StorageInterPredefined>();
            Inspector.Set(chest, "storageName", "Issue5 chest");
            Inspector.Set(chest, "_predefinedContent", new[] { new Pair<ResMatType, int>(ResMatType.Glass, 3) });
            chestGo.SetActive(true);

            // The chest's pin, as the interaction tracker sets it, pressed.
            chest.AddButtonToPivot(hud.transform.Find("TrackerCanvas"), new InterDataPack(null, player, null));
            var pin = hud.GetComponentInChildren<StoragePinPointNode>();
            pin.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(30);
            var storage = hud.GetComponentInChildren<StorageBackPack>();
            Assert.Equal("Issue5 chest", storage.transform.FindComponentChild<TMP_Text>("StorageText").text);
            Assert.Equal("3/10", storage.transform.FindComponentChild<TMP_Text>("Amount_Linit_Txt").text);
            Assert.True(panel.transactionOpen);
            Assert.Equal(75, panel.GetComponent<RectTransform>().anchoredPosition.y);

            Transfer(storage, ResMatType.Glass, 2, panel);
            Transfer(panel, ResMatType.BasicMetal, 4, panel);
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.Glass] = 1, [ResMatType.BasicMetal] = 4 }, chest.StorageBackpack.resItems);
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.BasicMetal] = 1, [ResMatType.Glass] = 2 }, player.resItems);
            Assert.Equal("5/10", storage.transform.FindComponentChild<TMP_Text>("Amount_Linit_Txt").text);

            // A material the full backpack has no room for: the amount dialog, open for another one, closes.
            var selector = panel.transform.FindTransform("Amount Selector");
            player.AddItem(ResMatType.Cement, 7);
            Pick(panel, ResMatType.BasicMetal);
            Pick(storage, ResMatType.Glass);
            EngineLoop.Frame();
            Assert.Equal((0f, 0), (selector.GetComponent<CanvasGroup>().alpha, selector.FindTransform("SingleGrid").childCount));
            player.RemoveItem(ResMatType.Cement, 7);

            // A cell set anew, then blanked, runs only its latest handler, and none once blank.
            var clicks = new List<ResMatType>();
            var cell = Object.Instantiate(PrefabManager.I.resourceUiItem);
            cell.SetElement((ResMatType.Glass, 1), () => clicks.Add(ResMatType.Glass));
            cell.SetElement((ResMatType.Cement, 1), () => clicks.Add(ResMatType.Cement));
            cell.GetComponent<Button>().OnPointerClick(null);
            cell.SetNone();
            cell.GetComponent<Button>().OnPointerClick(null);
            Assert.Equal(new[] { ResMatType.Cement }, clicks);
            Object.Destroy(cell.gameObject);

            // Leaving the chest removes its pin: the panels close and the transfer ends.
            var amountText = storage.transform.FindComponentChild<TMP_Text>("Amount_Linit_Txt");
            Object.Destroy(pin.gameObject);
            EngineLoop.Frames(30);
            Assert.True(storage == null);
            Assert.False(panel.transactionOpen);
            chest.StorageBackpack.AddItem(ResMatType.Glass, 1);
            Assert.Equal("5/10", amountText.text);

            // A transfer closed while the backpack still slides in: the backpack slides out again once in.
            panel.OpenTransactions(chest.StorageBackpack, chest.StorageBackpack, true);
            EngineLoop.Frames(2);
            panel.OpenTransactions(null, null, false);
            EngineLoop.Frames(60);
            Assert.Equal((0f, -410f), (panel.GetComponent<CanvasGroup>().alpha, panel.GetComponent<RectTransform>().anchoredPosition.y));

            // With the backpack opened from the footer, a chosen amount is thrown after the warning.
            var noticeCanvas = hud.transform.Find("NoticeCanvas");
            hud.transform.FindComponentChild<Toggle>("BackpackBtn_Act").OnPointerClick(null);
            EngineLoop.Frames(30);
            Transfer(panel, ResMatType.BasicMetal, 1, panel);
            var notice = noticeCanvas.GetChild(0);
            Assert.Equal("t_drop", notice.FindComponentChild<TMP_Text>("Info Text").text);
            Assert.Equal(1, player.resItems[ResMatType.BasicMetal]);
            notice.FindComponentChild<Toggle>("DontShowAgainToggle").isOn = true;
            notice.FindComponentChild<Button>("YesBtn").OnPointerClick(null);
            EngineLoop.Frame();
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.Glass] = 2 }, player.resItems);
            Transfer(panel, ResMatType.Glass, 1, panel);
            EngineLoop.Frame();
            Assert.Equal(0, noticeCanvas.childCount);
            Assert.Equal(1, player.resItems[ResMatType.Glass]);

            // The choice is in the saved game, read anew from the save folder.
            TestGame.ReloadSaves();
            typeof(SaveSystem).GetField("_warningToggles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Contains(nameof(SaveSystem.WarningToggleAction.DropItemOnGround), SaveSystem.warningToggles);
            SaveSystem.warningToggles = new List<string>();
            Assert.Empty(SaveSystem.warningToggles);

            Object.Destroy(hud.gameObject);
            Object.Destroy(chestGo);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheFooterButtonShowsTheFillAndOpensTheBackpack()
        {
            TestGame.Boot();
            SaveSystem.playerBackpackContent = "";
            var (hud, player, panel) = TestGame.Hud();
            var button = hud.transform.FindTransform("BackpackBtn_Act");
            bool[] Pips() => Enumerable.Range(1, 4).Select(i => button.FindComponentChild<Image>($"F_{i}").enabled).ToArray();
            Assert.Equal(new[] { false, false, false, false }, Pips());
            player.AddItem(ResMatType.Glass, 6);
            Assert.Equal(new[] { true, true, false, false }, Pips());
            Assert.Equal(Color.HSVToRGB(Mathf.Lerp(0.36f, 0, 0.6f), 0.67f, 0.88f), button.GetComponent<Image>().color);

            var toggle = button.GetComponent<Toggle>();
            toggle.OnPointerClick(null);
            EngineLoop.Frames(30);
            Assert.Equal((1f, 75f), (panel.GetComponent<CanvasGroup>().alpha, panel.GetComponent<RectTransform>().anchoredPosition.y));
            toggle.OnPointerClick(null);
            EngineLoop.Frames(30);
            Assert.Equal((0f, -410f), (panel.GetComponent<CanvasGroup>().alpha, panel.GetComponent<RectTransform>().anchoredPosition.y));

            Object.Destroy(hud.gameObject);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Presses the material's cell in a panel's grid, sets the amount selector and confirms.</summary>
        internal static void Transfer(Component from, ResMatType mat, int amount, PlayerBackpack selector)
        {
            Pick(from, mat);
            selector.transform.FindComponentChild<Slider>("AmountSlider").value = amount;
            selector.transform.FindComponentChild<Button>("YesBtn").OnPointerClick(null);
        }

        /// <summary>Clicks the material's element in a panel's grid, which opens the amount selector.</summary>
        internal static void Pick(Component from, ResMatType mat) =>
            from.transform.FindTransform("Grid").GetComponentsInChildren<ResourceItemElement>()
                .First(e => e.transform.FindComponentChild<Image>("ResIcon").sprite.name == mat.ToString())
                .GetComponent<Button>().OnPointerClick(null);
    }
}
