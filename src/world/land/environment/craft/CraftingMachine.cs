/*
 * Base for interactive crafting machines that hold an ingredient and a result backpack, take
 * recipes from the craft manager's list for their type and tier, and decide when a craft may
 * start. Init must run before the other members: it builds the backpack processor through the
 * subclass, subscribes CanCraftByItems to ingredient changes, loads recipes, creates the item
 * processor and registers with CraftManager. Ingredient updates, person presence and the on switch
 * each re-publish the condition tuple through events. StartCrafting hands the machine and the
 * progress invoker to CraftManager. Recipe choice, on state and progress are sent to SaveSystem
 * when they change and come back through ParseState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic;
using logic.crafting.data;
using ui.trackers.nodes;
using UnityEngine;
using Utilities;
using world.data;
using world.land.environment.craft.subsys;
using world.land.environment.enums;

namespace world.land.environment.craft
{
    [Serializable]
    public abstract class CraftingMachine :
        InterObjectWithUi, IInterObjectState<CraftMachineState>, INeedPerson
    {
        public CraftMachineEvents events = new();
        [Space(20), Header("Debug"), SerializeField]
        public int currentPower = 20;
        
        [SerializeField] private string machineTag;
        [SerializeField] private string machineName;
        
        [SerializeField] 
        protected int ingredStorageSize;
        [SerializeField]
        protected int resultStorageSize;
        
        [SerializeField] private int powerReq;
        [SerializeField] private int machineTier;
        
        private bool _isOn;
        private CraftingRecipe[] _craftingRecipes;
        /// <summary>
        /// Cached flag refreshed on ingredient updates and recipe changes; RecipeConditionsMet
        /// reads it without rechecking storage.
        /// </summary>
        private bool _hasAllItems;
        private bool _hasPerson;
        protected CraftMachineItemProcessor itemProcessor;
        
        [SerializeField]
        public CraftBackpackProcessorBase vbpProc;
        
        public string tag => machineTag;

        public abstract void AddResult();
        public abstract bool TryTakeIngredients();

        public CraftingRecipe currRecipe { get; private set; }
        public CraftingRecipe[] craftingRecipes => _craftingRecipes;
        public bool IsOn => _isOn;
        public int powReq => powerReq;
        public bool isCrafting { get; private set; }
        public float craftingProgress { get; private set; }
        

        protected override void Init()
        {
            vbpProc = MakeVbpProc();

            vbpProc.Init(this, CanCraftByItems, ingredStorageSize, resultStorageSize);

            
            _craftingRecipes = GetCraftingRecipes();
            // An empty recipe list, from a missing manager or a tier filter that removes
            // everything, makes this index throw.
            currRecipe = _craftingRecipes[0];
            Debug.Log($"Crafting Recipe: {_craftingRecipes}");
            Debug.Log($"Crafting machine {machineTag.Col(Utilities.ClrUtil.Ochre)} recipes: " + 
                        $"\n{_craftingRecipes.Select(v => v.ToText()).Print("\n")}");

            itemProcessor = new CraftMachineItemProcessor(vbpProc, this);
            
            var craftManager = CraftManager.I;
            if (craftManager != null)
            {
                craftManager.TryAddItem(this);
            }
            else
            {
                Debug.LogError("Craft Manager Not initiated or the Instance is null!");
            }
        }

        protected abstract CraftBackpackProcessorBase MakeVbpProc();

        protected VirtualBackpackBase MakeIngredientBackPack() =>
            new VirtualBackpack(ingredStorageSize, 0, $"CraftMachine_{machineTag}_IngredStorage", true);
        
        private void CanCraftByItems(Dictionary<ResMatType, int> obj)
        {
            _hasAllItems = itemProcessor.HasAllItems(obj);
            // Effective power is currentPower when on and zero when off; for example 20 while on
            // gives 20.
            events.OnRecipeConditionsInvoke((_hasAllItems, obj, _hasPerson, currentPower * (_isOn ? 1 : 0)));
        }

        private CraftingRecipe[] GetCraftingRecipes()
        {
            var manager = CraftManager.I;
            
            if (manager != null)
            {
                var list = GetMachineType() switch
                {
                    CraftMachineType.Smelter => manager.ForgeRecipes.Recipes,
                    CraftMachineType.Workbench => manager.WorkbenchRecipes.Recipes,
                    _ => new CraftingRecipe[0]
                };
                // Keeps recipes whose minTier is at most machineTier, so a tier-2 machine keeps
                // tiers 0 through 2.
                return list.Where(v => v.minTier <= machineTier).ToArray();
            }

            Debug.LogError("Craft Manager Not initiated or the Instance is null!");
            return Array.Empty<CraftingRecipe>();
        }

        protected abstract CraftMachineType GetMachineType();

        public override InterObjectType GetInterType() => CraftInterType();
        
        public override string GetObjName() => machineName;

        protected override InterObject GetObject() => this;
        
        protected override PinPointNodeBase PinPointNode()
        {
            // Both known types share the craft pin-point prefab; any other type gets a new bare
            // GameObject with a GenericPinPointNode added.
            return GetMachineType() switch
            {
                CraftMachineType.Smelter => PrefabManager.I.craftPpNode,
                CraftMachineType.Workbench => PrefabManager.I.craftPpNode,
                _ => new GameObject().AddComponent<GenericPinPointNode>()
            };
        }

        
        protected override VirtualBackpackBase ReceiverVbp() => vbpProc.storVbp;

        protected override VirtualBackpackBase EmitterVbp() => vbpProc.resultVbp;

        public override VirtualBackpackBase[] GetBackpackStorages() => vbpProc.GetAllBackPacks();
        
        protected abstract InterObjectType CraftInterType();

        public void SwitchMachine(bool value)
        {
            // Republishing lets listeners see the power value drop to zero or return before the
            // new state is saved.
            _isOn = value;
            MetConditionsInvoke();
            SaveState();
        }

        public CraftMachineState GetState()
        {
            return new CraftMachineState(this);
        }

        public void SetCurrentRecipe(CraftingRecipe craftingRecipe)
        {
            currRecipe = craftingRecipe;
            // Recomputes item readiness for the new recipe against current storage but publishes
            // no conditions event.
            _hasAllItems = itemProcessor.HasAllItems(vbpProc.storVbp.resItems);
            SaveState();
        }


        public  void SaveState() => SaveSystem.SetCraftState(this);

        public void SaveState(bool isCrftng, float craftProg)
        {
            isCrafting = isCrftng;
            craftingProgress = craftProg;
            SaveState();
        }
        public void ParseState(CraftMachineState state)
        {
            // The saved id is matched against the tier-filtered recipes; a result whose id is null
            // or empty is replaced by the first recipe.
            var recipe = craftingRecipes
                .FirstOrDefault(recipe => recipe.id == state.curRecipeId);
            if (recipe.id.IsNullOrEmpty())
                recipe = craftingRecipes[0];
            currRecipe = recipe;
            
            // Only fields are restored here: no conditions event is raised and nothing is saved.
            _isOn = state.isOn;
            isCrafting = state.isCrafting;
            craftingProgress = state.craftingProgress;
        }

        

        public string GetTag() => machineTag;
        public void SubToSave()
        {
            Debug.Log($"Sub to save - write on machine progress");
        }

        public void HasPerson(bool b)
        {
            _hasPerson = b;
            MetConditionsInvoke();
        }

        private void MetConditionsInvoke()
        {
            events.OnRecipeConditionsInvoke((_hasAllItems, vbpProc.storVbp.resItems, _hasPerson, currentPower * (_isOn? 1: 0)));
        }
        
        public (bool, Dictionary<ResMatType, int>, bool, int) RecipeConditions() => 
            (_hasAllItems, vbpProc.storVbp.resItems, _hasPerson, currentPower * (_isOn? 1: 0));
        public bool RecipeConditionsMet()
        {
            // All four must hold: items present; a person present unless the recipe does not need
            // the player; power above zero unless the recipe needs none; and the machine switched
            // on. With no person and needPlayer false, the result depends only on power and the
            // switch.
            if (_hasAllItems)
                if (_hasPerson || !currRecipe.needPlayer)
                    if (currentPower > 0 || currRecipe.powerNeeded == 0)
                        return _isOn;
            return false;
        }
        
        private void OnDestroy()
        {
        }

        /// <summary>
        /// Starts only when the recipe conditions are met; passing forced starts a new craft even
        /// while one is already running.
        /// </summary>
        public void StartCrafting(bool forced = false)
        {
            Debug.Log($"Start Crafting, is crafting: {isCrafting}");
            if ((!isCrafting || forced) && RecipeConditionsMet())
            {
                // Progress reported by the manager is forwarded to OnProgressChange subscribers.
                CraftManager.I.StartCraft(this, events.OnProgressChangeInvoke);
            }
        }

        public void RestartProcess()
        {
            // Relies on isCrafting, which ParseState or SaveState(bool, float) sets.
            if (isCrafting)
                CraftManager.I.RestoreCraft(this, events.OnProgressChangeInvoke);
                 
        }

        public SaveSystemKeys SaveKey() => CraftSaveKey();

        protected abstract SaveSystemKeys CraftSaveKey();

        /// <summary>
        /// Time scales with the ratio of required power to current power; for example,
        /// productionTime 10 with power 20 and requirement 10 gives 5.
        /// </summary>
        public float CraftTotalTime() => currRecipe.productionTime * ((float) powReq / currentPower);

        /// <summary>
        /// Floors the unfinished share of the total; a total of 5 at progress 0.3 gives floor(3.5)
        /// = 3.
        /// </summary>
        public int CraftTimeLeft() => Mathf.FloorToInt (CraftTotalTime() * (1 - craftingProgress));
    }
    /// <summary>
    /// Snapshot of the persisted fields taken from a live machine; ParseState reads back the recipe
    /// id, on state, crafting flag and progress, while the two power fields are stored but not read
    /// there.
    /// </summary>
    [Serializable]
    public struct CraftMachineState
    {
        public string curRecipeId;
        public bool isOn;
        public int currentPower;
        public int reqPower;
        public bool isCrafting;
        public float craftingProgress;

        public CraftMachineState(CraftingMachine machine)
        {
            curRecipeId = machine.currRecipe.id;
            isOn = machine.IsOn;
            currentPower = machine.currentPower;
            reqPower = machine.powReq;
            isCrafting = machine.isCrafting;
            craftingProgress = machine.craftingProgress;
        }
    }
}
