/*
 * Runs the crafting machine window. Awake finds the grids and child widgets, then
 * SetCraftingMachine binds the window to a machine's backpacks, power switch and events. That call
 * must come after Awake and before OnDestroy. Whenever the machine reports its recipe conditions,
 * UpdateByItems refreshes the intake view and turns the LED and craft button on only when items,
 * player and power all suffice. Recipes are picked from the catalogue, which closes after a pick,
 * and the window destroys itself once the hide animation finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using logic;
using logic.crafting.data;
using ui.gameInterface.common;
using ui.inventory;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using VisualBackpackUi = ui.inventory.VisualBackpackBase;
using world;
using world.data;
using world.land.environment.craft;
using Button = UnityEngine.UI.Button;
using CraftingMachine = world.land.environment.craft.CraftingMachine;
using PowerSwitch = ui.gameInterface.powSwitch.PowerSwitch;
using UiLedIndicator = ui.gameInterface.common.UiLedIndicator;

namespace ui.crafting
{
    public class CraftMachineUi : MonoBehaviour, IAppearHideToggle, IOnDestroyEvent, common.IUiOffset
    {
        private Transform _tf;

        private bool _catToggle;
        private CraftMachineAni _craftMachineAni;
        protected VirtualBackpackBase resultVbp;
        protected CraftingMachine craftMachine;
        protected VirtualBackpackBase storageVbp;
        private VisualBackpackUi _visStorBp;
        private VisualBackpackUi _visResBp;
        private RectTransform _recipeGrid;
        private RectTransform _resultRecipeGrid;

        private PowerSwitch _powerSwitch;

        private RectTransform _catalogueGrid;
        private CraftMachineRecipeDisplay _recipeDisplay;
        private CraftMachineCraftProg _progBtn;
        private UiLedIndicator _uiLed;
        public event Action OnDestroyEvent;

        private void Awake()
        {
            _tf = transform;

            // The callback receives the shown state at the end of an animation; false means the
            // hide finished, and the whole window is destroyed.
            _craftMachineAni = new CraftMachineAni(_tf, b =>
            {
                Debug.Log("CraftMachineUi On Done Showing " + b.ColBool());
                if (!b) Destroy(gameObject);
            });

            _recipeGrid = _tf.FindComponentChild<RectTransform>("SelectedRecipeGrid");
            _recipeGrid.Clear();
            _catalogueGrid = _tf
                .FindTransform("RecipeCatalogue")
                .FindComponentChild<RectTransform>("Grid");
            _resultRecipeGrid = _tf.FindComponentChild<RectTransform>("RecipeResultGrid");
            _resultRecipeGrid.Clear();
            _catalogueGrid.Clear();

            // Built once here with the colour from CraftMachineColor, so an override of that
            // method sets the frame colour for all recipe views.
            _recipeDisplay = new CraftMachineRecipeDisplay(_recipeGrid, _resultRecipeGrid, _catalogueGrid,
                CraftMachineColor());

            _visStorBp = _tf.FindComponentChild<VisualBackpackUi>("LeftInventory");
            _visResBp = _tf.FindComponentChild<VisualBackpackUi>("RightUnventory");

            _uiLed = GetComponentInChildren<UiLedIndicator>();
            _progBtn = GetComponentInChildren<CraftMachineCraftProg>();
            // Clicks on the progress button start crafting on the machine bound by
            // SetCraftingMachine.
            _progBtn.SetHandler(StartCrafting);    
        }

        private void StartCrafting() {
            Debug.Log("Start Crafting");
            craftMachine.StartCrafting(false);
        }

        [ContextMenu("Toggle Catalogue")]
        public void ToggleCatalogue()
        {
            // Ignored while an animation runs or the machine is crafting, so the catalogue cannot
            // open mid-craft.
            if (_craftMachineAni.Locked() || craftMachine.isCrafting) return;
            _catToggle = !_catToggle;
            if (craftMachine.isCrafting)
                _catToggle = false;
            
            _catalogueGrid.Clear();
            // The catalogue is rebuilt on every toggle, so it reflects the machine's current
            // recipe list.
            _recipeDisplay.DisplayCatalogueItems(craftMachine.currRecipe, craftMachine.craftingRecipes, SelectRecipe);

            StartCoroutine(_craftMachineAni.ShowCatalogue_C(_catToggle));
        }

        private void SelectRecipe(CraftingRecipe craftingRecipe)
        {
            Debug.Log("Tried to select " + craftingRecipe.ToText());
            // Reads the recipe back from the machine after setting it, so the views show whatever
            // the machine actually holds.
            craftMachine.SetCurrentRecipe(craftingRecipe);

            var currRecipe = craftMachine.currRecipe;
            _recipeDisplay.DisplayCurrentRecipe(currRecipe);
            _recipeDisplay.DisplayCatalogueItems(currRecipe, craftMachine.craftingRecipes, SelectRecipe);
            // Re-evaluates the LED and button against the new recipe's requirements.
            UpdateByItems(craftMachine.RecipeConditions());
            // Closes the catalogue and records it as closed in one step.
            StartCoroutine(_craftMachineAni.ShowCatalogue_C(_catToggle = false));
        }

        public void Appear()
        {
            StartCoroutine(_craftMachineAni.ShowHideAni_C(true));
        }

        public void Hide()
        {
            Debug.Log("Craft Hide");
            StartCoroutine(_craftMachineAni.ShowHideAni_C(false));
        }


        public void Toggle()
        {
            // Flips the stored show state first, then animates toward it.
            _craftMachineAni.ToggleShow();
            StartCoroutine(_craftMachineAni.ShowHideAni_C(_craftMachineAni.ShowToggle));
        }

        public void SetupBackPack(VirtualBackpackBase storageBackpack, VirtualBackpackBase resultBackPack,
            InterDataPack interDataPack)
        {
            resultVbp = resultBackPack;
            storageVbp = storageBackpack;

            // The interaction data pack is used only in this log line.
            Debug.Log("Craft machine setup backpacks: player: " + interDataPack.vBackPack.Tag +
                      ", storage: " + storageBackpack.Tag + ", result: " + resultBackPack.Tag);
        }


        /// <summary>
        /// Must follow Awake, which sets the _tf, _recipeDisplay and _progBtn fields used below.
        /// </summary>
        public void SetCraftingMachine(CraftingMachine machine)
        {
            craftMachine = machine;
            _powerSwitch = _tf.GetComponentInChildren<PowerSwitch>();
            Action<bool> redrawSwitch = (b)=>
            {
                _powerSwitch.SetValues((craftMachine.currentPower, craftMachine.powReq), b);

            };
            // Combined delegates run in order: the machine switches first, then redrawSwitch reads
            // the updated power values.
            _powerSwitch.SetHandler(craftMachine.SwitchMachine + redrawSwitch);
            // Initially drawn with the machine's current power against the required power.
            _powerSwitch.SetValues((craftMachine.currentPower, craftMachine.powReq), craftMachine.IsOn);

            _recipeDisplay.DisplayCurrentRecipe(craftMachine.currRecipe);
            _visStorBp.SetupBackPack(machine.vbpProc.storVbp);
            _visResBp.SetupBackPack(machine.vbpProc.resultVbp);
            // Both subscriptions are removed in OnDestroy; without that, the machine would keep
            // calling into a destroyed window.
            craftMachine.events.OnRecipeConditionsMetSub(UpdateByItems);
            craftMachine.events.OnProgressChangeSub(_progBtn.SetFillAndSeconds);
            // Sets the initial LED and button state without waiting for the first event.
            UpdateByItems(craftMachine.RecipeConditions());
        }

        private void UpdateByItems((bool canPower, Dictionary<ResMatType, int>
            items, bool hasPlayer, int powerLeft) tuple)
        {
            var items = tuple.items;
            var state = craftMachine.currRecipe;
            // converts items to recipe
            var recipeState = new CraftingRecipe(items.Select(v => new RecipeComponent(v.Key, v.Value)).ToArray(),
                null, tuple.hasPlayer, tuple.powerLeft);
            Debug.Log($"Updating by items:\n" + items.Print("\n"));

            _recipeDisplay.Update(recipeState);

            // True only if items is non-empty and every intake entry is present with at least its
            // amount. Example: an intake of iron 3 with items {iron: 2} gives false, and with
            // {iron: 3} gives true. An empty item set gives false even for a recipe with no
            // intake.
            var hasAllItems = items.Count > 0 && state.intake.All(irc =>
                                  items.Keys.Contains(irc.matType) &&
                                  !(items.GetValueOrDefault(irc.matType) < irc.amount));
            Debug.Log($"Machine has all items: {hasAllItems}\n - Recipe Items: {state.intake.Print("|")}\n" +
                      $" - Current items: {items.Print("|")}");
            
            if (hasAllItems)
            {
                // Player check: passes if a player is present or the recipe does not need one.
                if (tuple.hasPlayer || !craftMachine.currRecipe.needPlayer)
                {
                    // Power check: passes if power remains or the recipe needs none.
                    if (tuple.powerLeft > 0 || craftMachine.currRecipe.powerNeeded == 0)
                    {
                        _uiLed.Enable(true);
                        _progBtn.Enable(true);
                        return;
                    }
                }
            }
            // Any failed check ends here, turning both the LED and the button off.
            _uiLed.Enable(false);
            _progBtn.Enable(false);

        }

        /// <summary>
        /// Virtual so subclasses can give their machine a different frame colour; it is read once,
        /// in Awake.
        /// </summary>
        protected virtual Color32 CraftMachineColor() =>new Color32(0xFF, 0x75, 0x00, 0xBF);

        private void OnDestroy()
        {
            // Unsubscribes by passing false, and relies on craftMachine having been set.
            craftMachine.events.OnRecipeConditionsMetSub(UpdateByItems, false);
            craftMachine.events.OnProgressChangeSub(_progBtn.SetFillAndSeconds, false);

            OnDestroyEvent?.Invoke();
            // Clears subscribers after the single notification.
            OnDestroyEvent = null;
        }

        public void Offset(float pad)
        {
            // Moves the window down by pad in anchored units; repeated calls add up.
            _tf.GetComponent<RectTransform>().anchoredPosition += Vector2.down * pad;
        }

 
    }
}
