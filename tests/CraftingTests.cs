/*
 * Exercises crafting machines as the scene builds them: a full craft on the forge and on the
 * workbench with its progress reports and save record, the cases where a craft must not start,
 * resuming a craft from saved state, the crafting window driven through its buttons, and recipe id
 * and name generation. Machines are built inactive, given their inspector fields and then switched
 * on, so their Awake sees those values. Ingredients go into the machine's ingredient storage,
 * StartCrafting takes them, and frames are advanced until output appears in the result storage.
 * Each test destroys what it made and checks that no frame raised an exception.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic.crafting.data;
using TMPro;
using ui.crafting;
using ui.inventory;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.data;
using world.land.environment.craft;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Crafting on the forge and the workbench: the craft, its refusals, its restore, the window, recipe ids.</summary>
    [Collection("Game")]
    public class CraftingTests
    {
        /// <summary>A machine as the scene holds it: its inspector values set before Awake.</summary>
        private static T Machine<T>(string tag) where T : CraftingMachine
        {
            // The object starts inactive so that Unity delays the component's Awake until
            // SetActive(true), after the fields below are set by name.
            var go = new GameObject(tag);
            go.SetActive(false);
            var m = go.AddComponent<T>();
            Inspector.Set(m, "machineTag", tag);
            Inspector.Set(m, "machineName", tag);
            Inspector.Set(m, "ingredStorageSize", 10);
            Inspector.Set(m, "resultStorageSize", 10);
            // A power need of 20 is what the forge's doubled power of 40 and the window's "20/20"
            // text rely on.
            Inspector.Set(m, "powerReq", 20);
            go.SetActive(true);
            return m;
        }

        private static void Put(CraftingMachine m, params RecipeComponent[] items)
        {
            // Each component's amount is added to the ingredient storage, so passing a recipe's
            // intake fills it exactly.
            foreach (var i in items) m.vbpProc.storVbp.AddItem(i.matType, i.amount);
        }

        [Fact]
        public void ForgeAndWorkbenchCraftTheirRecipes()
        {
            TestGame.Boot();
            void Craft(CraftingMachine m, RecipeStorageScr storage, SaveSystemKeys key)
            {
                // The machine's recipe list must match the storage asset's, in the same order, for
                // recipe 0 to be the same recipe on both sides.
                Assert.Equal(storage.Recipes.Select(r => r.id), m.craftingRecipes.Select(r => r.id));
                var recipe = storage.Recipes[0];
                m.SetCurrentRecipe(recipe);
                m.SwitchMachine(true);
                Put(m, recipe.intake);
                var reports = new List<(int, float, float)>();
                // Each report holds the whole seconds left, the progress from 0 to 1 and the game
                // time it arrived, so both spacing and order can be checked.
                m.events.OnProgressChangeSub(p => reports.Add((p.Item1, p.Item2, Time.time)));

                m.StartCrafting();
                // StartCrafting takes the whole intake at once rather than over the craft, so the
                // ingredient storage is empty straight away.
                Assert.Empty(m.vbpProc.storVbp.resItems);
                Assert.True(m.isCrafting);
                // RunUntil advances frames until output appears, giving up after 2000 frames.
                EngineLoop.RunUntil(() => m.vbpProc.resultVbp.CurrentAmount() > 0, 2000);

                Assert.Equal(recipe.result.ToDictionary(r => r.matType, r => r.amount), m.vbpProc.resultVbp.resItems);
                // There is one report per second of production plus two more: the opening
                // (productionTime, 0) and the closing (0, 1). A 10 s recipe gives 12.
                Assert.Equal(recipe.productionTime + 2, reports.Count);
                Assert.Equal((recipe.productionTime, 0f), (reports[0].Item1, reports[0].Item2));
                Assert.Equal((0, 1f), (reports[^1].Item1, reports[^1].Item2));
                for (int i = 2; i < reports.Count; i++)
                {
                    // Checks start from the third report. Progress must rise each time, except
                    // that 1 may repeat at the end, and reports must be at least one game second
                    // apart.
                    Assert.True(reports[i].Item2 > reports[i - 1].Item2 || reports[i].Item2 == 1f);
                    Assert.True(reports[i].Item3 - reports[i - 1].Item3 >= 1f);
                }
                var saved = SaveSystem.GetInterItemState<CraftMachineState>(m.GetTag(), key);
                // Once finished, the saved record keeps the recipe and the on switch but shows the
                // machine idle with progress reset to 0.
                Assert.Equal((recipe.id, true, false, 0f), (saved.curRecipeId, saved.isOn, saved.isCrafting, saved.craftingProgress));
            }

            var forge = Machine<SmelterCraftingMachine>("Issue7_Forge");
            Craft(forge, DataPrefabManager.I.forgeRecipes, SaveSystemKeys.CraftForges);
            // Twice the power the machine needs crafts in half the time.
            forge.currentPower = 40;
            // Running at power 40 against a need of 20 halves the time left: a 10 s recipe would
            // report 5.
            Assert.Equal(DataPrefabManager.I.forgeRecipes.Recipes[0].productionTime / 2, forge.CraftTimeLeft());
            var bench = Machine<WorkbenchCraftingMachine>("Issue7_Bench");
            Craft(bench, DataPrefabManager.I.workbenchRecipes, SaveSystemKeys.Workbenches);

            Object.Destroy(forge.gameObject);
            Object.Destroy(bench.gameObject);
            // Object.Destroy only takes effect at the end of a frame, so one frame runs before
            // exceptions are checked.
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void CraftingDoesNotStartWithAnIngredientMissingOrTheMachineOff()
        {
            TestGame.Boot();
            var forge = Machine<SmelterCraftingMachine>("Issue7_RefusingForge");
            var recipe = forge.craftingRecipes[0];
            forge.SwitchMachine(true);
            // The first ingredient is put in one short of its amount.
            Put(forge, new RecipeComponent(recipe.intake[0].matType, recipe.intake[0].amount - 1));
            forge.StartCrafting();
            Assert.Equal((false, false), (forge.RecipeConditions().Item1, forge.isCrafting));
            // The refused start leaves the partial stock untouched: the short amount is still
            // there.
            Assert.Equal(recipe.intake[0].amount - 1, forge.vbpProc.storVbp.resItems[recipe.intake[0].matType]);

            Put(forge, new RecipeComponent(recipe.intake[0].matType, 1));
            // Another recipe chosen over the same items finds its intake missing; chosen back, the items are there.
            forge.SetCurrentRecipe(forge.craftingRecipes[1]);
            Assert.False(forge.RecipeConditions().Item1);
            forge.SetCurrentRecipe(recipe);
            // With the items now complete, only the off switch stands in the way. The conditions'
            // first part reads true and the fourth reads 0.
            forge.SwitchMachine(false);
            forge.StartCrafting();
            Assert.Equal((true, 0), (forge.RecipeConditions().Item1, forge.RecipeConditions().Item4));
            Assert.False(forge.isCrafting);
            Assert.Equal(recipe.intake[0].amount, forge.vbpProc.storVbp.resItems[recipe.intake[0].matType]);
            // Three seconds of frames pass with no output, confirming that the refused craft never
            // began.
            EngineLoop.Frames(30, 0.1f);
            Assert.Empty(forge.vbpProc.resultVbp.resItems);

            Object.Destroy(forge.gameObject);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AMachineSavedMidCraftResumesAfterAReload()
        {
            TestGame.Boot();
            const string tag = "Issue7_RestoredForge";
            var forge = Machine<SmelterCraftingMachine>(tag);
            var recipe = forge.craftingRecipes[0];
            forge.SwitchMachine(true);
            Put(forge, recipe.intake);
            forge.StartCrafting();
            // Frames run until at least 30% is done, and that exact progress is kept for
            // comparison after the reload.
            EngineLoop.RunUntil(() => forge.craftingProgress >= 0.3f, 2000);
            var progress = forge.craftingProgress;

            // A second start over the same folder: the save system reads its containers anew, nothing is registered.
            Object.Destroy(forge.gameObject);
            const BindingFlags s = BindingFlags.NonPublic | BindingFlags.Static;
            ((IDictionary)typeof(CraftManager).GetField("_machineStateDict", s).GetValue(null)).Remove(tag);
            var backpacks = (IDictionary)typeof(BackpackStorageManager).GetField("_vbpDict", s).GetValue(null);
            foreach (var vbp in forge.vbpProc.GetAllBackPacks()) backpacks.Remove(vbp.Tag);
            TestGame.ReloadSaves();

            forge = Machine<SmelterCraftingMachine>(tag);
            // The rebuilt machine is on and crafting, with the very progress it had when saved.
            Assert.Equal((true, true, progress), (forge.IsOn, forge.isCrafting, forge.craftingProgress));
            var reports = new List<float>();
            forge.events.OnProgressChangeSub(p => reports.Add(p.Item2));
            EngineLoop.RunUntil(() => forge.vbpProc.resultVbp.CurrentAmount() > 0, 2000);
            // The first report after the reload is one step on from the saved progress; a step of
            // 0.1 means a 10 s recipe.
            Assert.Equal(progress + 0.1f, reports[0], 3);
            Assert.Equal(recipe.result[0].amount, forge.vbpProc.resultVbp.resItems[recipe.result[0].matType]);
            // The reports cover the seconds still owed plus the final one. With progress 0.3 and
            // 10 s, that is round(7) + 1 = 8.
            Assert.Equal(Mathf.RoundToInt((1 - progress) * recipe.productionTime) + 1, reports.Count);

            Object.Destroy(forge.gameObject);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheCraftingWindowShowsChoosesAndCraftsTheRecipe()
        {
            TestGame.Boot();
            SaveSystem.playerBackpackContent = "";
            var (hud, player, _) = TestGame.Hud();
            var bench = Machine<WorkbenchCraftingMachine>("Issue7_WindowBench");
            // The pin button is placed on the HUD's tracker canvas, and clicking it opens the
            // window; 70 frames let the window finish opening.
            bench.AddButtonToPivot(hud.transform.Find("TrackerCanvas"), new InterDataPack(null, player, null));
            var pin = hud.GetComponentInChildren<CraftMachinePinPointNode>();
            pin.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(70);
            var window = hud.GetComponentInChildren<CraftMachineUi>();
            var tf = window.transform;

            // The current recipe's intake, marked missing, and its result.
            var first = bench.craftingRecipes[0];
            ResourceItemElement[] Cells(string grid) => tf.FindTransform(grid).GetComponentsInChildren<ResourceItemElement>();
            string Shown(ResourceItemElement e) => e.transform.FindComponentChild<Image>("ResIcon").sprite.name + " " +
                                                   e.transform.FindComponentChild<TMP_Text>("ResIconCount").text;
            Color Frame(ResourceItemElement e) => e.transform.FindComponentChild<Image>("Frame").color;
            // These are the two frame colours a cell shows for an intake item that is missing or
            // present.
            Color missing = new Color32(240, 14, 15, 191), met = new Color32(0, 222, 255, 191);
            Assert.Equal(first.intake.Select(i => $"{i.matType} {i.amount}"), Cells("SelectedRecipeGrid").Select(Shown));
            Assert.Equal(first.result.Select(i => $"{i.matType} {i.amount}"), Cells("RecipeResultGrid").Select(Shown));
            // Nothing has been put in the bench yet, so the first intake cell carries the missing
            // colour.
            Assert.Equal(missing, Frame(Cells("SelectedRecipeGrid")[0]));

            // The catalogue (its button's inspector call) lists the current recipe, then all of the machine's (one with five
            // results among them); choosing one sets it.
            var five = first;
            five.result = new[] { ResMatType.BasicMetal, ResMatType.Glass, ResMatType.Cement, ResMatType.BasicWiring, ResMatType.BasicSolarCell }
                .Select(m => new RecipeComponent(m, 1)).ToArray();
            five.id = "Issue26_Five";
            // The machine's private recipe array is replaced so that the five-result recipe
            // appears last in the catalogue.
            typeof(CraftingMachine).GetField("_craftingRecipes", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(bench, bench.craftingRecipes.Append(five).ToArray());
            window.ToggleCatalogue();
            EngineLoop.Frames(12);
            var catalogue = tf.FindTransform("RecipeCatalogue").FindTransform("Grid");
            // The catalogue grid holds three children besides the recipe entries. Child 4, clicked
            // below, is therefore the second of the machine's recipes, after three leading
            // children and the first recipe.
            Assert.Equal(3 + bench.craftingRecipes.Length, catalogue.childCount);
            var chosen = bench.craftingRecipes[1];
            catalogue.GetChild(4).GetComponentInChildren<Button>().OnPointerClick(null);
            EngineLoop.Frames(12);
            Assert.Equal(chosen.id, bench.currRecipe.id);
            Assert.Equal(chosen.intake.Select(i => $"{i.matType} {i.amount}"), Cells("SelectedRecipeGrid").Select(Shown));

            // The craft button starts once items, player and power are there; the progress follows the craft.
            var craftBtn = window.GetComponentInChildren<CraftMachineCraftProg>();
            Put(bench, chosen.intake);
            // Once the intake is in storage, every intake cell switches to the met colour without
            // any further call.
            Assert.All(Cells("SelectedRecipeGrid"), e => Assert.Equal(met, Frame(e)));
            tf.FindComponentChild<Button>("PowerSwitch").OnPointerClick(null);
            Assert.Equal((true, "20/20"), (bench.IsOn, tf.FindComponentChild<TMP_Text>("PowerAmountText").text));
            // Items and power are both there, but the button stays inactive until HasPerson(true)
            // says a person is at the bench.
            Assert.False(craftBtn.GetComponent<Button>().interactable);
            bench.HasPerson(true);
            Assert.True(craftBtn.GetComponent<Button>().interactable);
            craftBtn.GetComponent<Button>().OnPointerClick(null);
            Assert.True(bench.isCrafting);
            Assert.Empty(bench.vbpProc.storVbp.resItems);
            // Sixty frames are taken per second of production, so half the production time passes.
            // The seconds text, with its last two characters cut off, should read about half the
            // remaining time, and the fill should be near the middle.
            EngineLoop.Frames(60 * chosen.productionTime / 2);
            var seconds = craftBtn.transform.FindComponentChild<TMP_Text>("SecondsLeftText").text;
            var fill = craftBtn.transform.FindComponentChild<Image>("FillMask");
            Assert.InRange(int.Parse(seconds[..^2]), 8, 11);
            Assert.InRange(fill.fillAmount, 0.3f, 0.7f);
            EngineLoop.RunUntil(() => !bench.isCrafting, 2000);
            EngineLoop.Frames(70);
            // After the craft ends and the window refreshes, the counter reads "0 s" and the fill
            // is full.
            Assert.Equal(("0 s", 1f), (craftBtn.transform.FindComponentChild<TMP_Text>("SecondsLeftText").text, fill.fillAmount));
            Assert.Equal(chosen.result.Select(i => $"{i.matType} {i.amount}"), Cells("RightUnventory").Select(Shown));
            Assert.Equal(0.754f, pin.transform.FindComponentChild<Image>("ProgGauge").fillAmount, 3);

            // The five-result recipe chosen: the window shows it, its result part left out.
            window.ToggleCatalogue();
            EngineLoop.Frames(12);
            catalogue.GetChild(catalogue.childCount - 1).GetComponentInChildren<Button>().OnPointerClick(null);
            EngineLoop.Frames(12);
            // The recipe becomes current, but its result grid shows no cells at all rather than
            // five.
            Assert.Equal((five.id, 0), (bench.currRecipe.id, Cells("RecipeResultGrid").Length));

            Object.Destroy(pin.gameObject);
            EngineLoop.Frames(70);
            // Destroying the pin closes its window. Unity's overloaded equality reports a
            // destroyed object as null.
            Assert.True(window == null);
            Object.Destroy(hud.gameObject);
            Object.Destroy(bench.gameObject);
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void RecipeIdsAreDistinctAndRecipesReadAsText()
        {
            TestGame.Boot();
            // Instantiate works on a copy of the recipe asset, so clearing its ids and names here
            // does not touch the shipped asset.
            var storage = Object.Instantiate(DataPrefabManager.I.workbenchRecipes);
            var kept = storage.Recipes[0].id;
            Inspector.Set(storage, "recipes", storage.Recipes.Select((r, i) => { if (i > 0) r.id = ""; r.name = ""; return r; }).ToArray());
            storage.Recipes[2].catalyst = new[] { new RecipeComponent(ResMatType.Water, 1) };
            // GenerateIds fills only empty ids, so recipe 0 keeps its own. Every id ends up 12
            // characters long and distinct, and each cleared name is rebuilt from amounts and
            // material names: intake joined by " & ", an optional " with " catalyst, then " to "
            // result.
            storage.GenerateIds();
            Assert.Equal(kept, storage.Recipes[0].id);
            Assert.All(storage.Recipes, r => Assert.Equal(12, r.id.Length));
            Assert.Equal(storage.Recipes.Length, storage.Recipes.Select(r => r.id).Distinct().Count());
            Assert.Equal("1 Glass & 1 BasicWiring to 1 BasicSolarCell", storage.Recipes[1].name);
            Assert.Equal("1 BasicMetal & 1 BasicWiring with 1 Water to 1 PowerAdapter", storage.Recipes[2].name);

            // GenerateIdsReplace gives every recipe a new id, including the one that was kept, and
            // keeps them distinct.
            storage.GenerateIdsReplace();
            Assert.NotEqual(kept, storage.Recipes[0].id);
            Assert.Equal(storage.Recipes.Length, storage.Recipes.Select(r => r.id).Distinct().Count());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
