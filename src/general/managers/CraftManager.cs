/*
 * Drives timed crafting for registered machines. TryAddItem loads a machine's saved state and
 * registers it by tag. StartCraft (after taking ingredients) or RestoreCraft then seeds per-tag
 * timer, progress and callback entries. On each Ticker tick, Update steps those tags: progress
 * grows by 1/CraftTotalTime at most once per second while the machine is on, and is reported and
 * saved. At 1 the result is added and the entries are dropped. The machine and timer dictionaries
 * are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core.scene;
using general.managers.saves;
using logic.crafting.data;
using UnityEngine;
using world;
using world.land.environment.craft;

namespace general.managers
{
    public class CraftManager
    {
        public static CraftManager I;
        public RecipeStorageScr ForgeRecipes = prefabs.DataPrefabManager.I.forgeRecipes;
        public RecipeStorageScr WorkbenchRecipes = prefabs.DataPrefabManager.I.workbenchRecipes;
        
        private static Dictionary<string, IInterObjectState<CraftMachineState>> _machineStateDict = new (); 

        static private Dictionary<string, CraftingMachine> _machineDict = new ();
        
        private Dictionary<string, Action<(int timeLeft, float progress)>> _craftHandlers = new ();
        private Dictionary<string, CraftProgressState> _craftStateDict = new ();

        static private Dictionary<string, float> _craftTimeDelta = new ();
        static private Dictionary<string, float> _craftTimeProgress = new ();

        public CraftManager()
        {
            if(I != null)
                return;
            
            I = this;
            Ticker.OnTick += Update;
        }

        private void Update()
        {
            // Only tags registered through TryAddItem are stepped, and of those only ones holding
            // a timer entry from AddCraftParams.
            foreach (KeyValuePair<string,IInterObjectState<CraftMachineState>> kvp in _machineStateDict)
            {
                if(_craftTimeDelta.ContainsKey(kvp.Key))
                    Craft(kvp);
            }
        }

        private void Craft(KeyValuePair<string, IInterObjectState<CraftMachineState>> kvp)
        {
            var id = kvp.Key;

            var machine = _machineDict[id];
            // Completion needs progress within 0.001 of 1, so float sums such as five steps of 0.2
            // still count. It fires on the first due step after the one that reached 1.
            if (Math.Abs(_craftTimeProgress[id] - 1) < 0.001f
                && Time.time > _craftTimeDelta[id]
                && machine.IsOn
                )
            {
                machine.AddResult();
                _craftHandlers[id]?.Invoke((0, 1));
                
                // Dropping the timer entry stops Update from stepping this tag until a new craft
                // is registered.
                _craftTimeDelta.Remove(id);
                _craftTimeProgress.Remove(id);
                _craftHandlers.Remove(id);

                machine.SaveState(false, 0f);
                
                Debug.Log("[CRAFTING] Process is done");
            }
            else if (Time.time > _craftTimeDelta[id]
                     && machine.IsOn)
            {
                var timeTotal = machine.CraftTotalTime();
                var timeLeft = machine.CraftTimeLeft();
                // Example: a 5-second recipe gives a delta of 0.2, so five one-second steps reach
                // 1.
                var delta = 1f / timeTotal;
                
                Debug.Log($"Delta Progress: {delta}, time left: {timeLeft}");
                
                // Setting the next due time one second ahead keeps the step rate independent of
                // the tick rate.
                _craftTimeDelta[id] = Time.time + 1f;
                // Clamp01 caps progress at 1, so the completion check above can match.
                _craftTimeProgress[id] = Mathf.Clamp01(delta + _craftTimeProgress[id]);
                _craftHandlers[id]?.Invoke((timeLeft, _craftTimeProgress[id]));
                machine.SaveState(true, _craftTimeProgress[id]);
                
                Debug.Log($"[CRAFTING] Progress of {id}: {Math.Round(_craftTimeProgress[id] * 100, 2)}%");
            }
        }
        
        public void TryAddItem(IInterObjectState<CraftMachineState> machine)
        {
            string id = machine.GetTag();

            if (_machineStateDict.Keys.Contains(id))
            {
                Debug.LogError("Craft machine " + id + " already exists");
                return;
            }
            
            machine.ParseState(SaveSystem.GetInterItemState<CraftMachineState>(id, machine.SaveKey()));
            _machineStateDict[id] = machine;
            machine.SubToSave();
            machine.RestartProcess();
        }
        
        public void StartCraft(CraftingMachine craftMachine, Action<(int timeLeft, float progress)> onCraftProgress)
        {
            Debug.Log("Start Craft");
            // Ingredients are taken before anything is registered; if taking fails, the craft
            // never starts.
            var success = craftMachine.TryTakeIngredients();

            if (success)
                AddCraftParams(craftMachine, onCraftProgress);
            else
                return;
        }
        
        public void RestoreCraft(CraftingMachine craftMachine, Action<(int timeLeft, float progress)> onCraftProgress)
        {
            Debug.Log($"[CRAFT] Restore Craft of {craftMachine.currRecipe}");
            // instantly restore processes and continue crafting
            AddCraftParams(craftMachine, onCraftProgress);
        }

        private void AddCraftParams(CraftingMachine craftMachine, Action<(int timeLeft, float progress)> onCraftProgress)
        {
            var id = craftMachine.GetTag();
            
            // A due time of 0 makes the first tick step progress at once.
            _craftTimeDelta[id] = 0;
            var currentProgress = craftMachine.craftingProgress;
            _craftTimeProgress[id] = currentProgress;
            _craftHandlers[id] = onCraftProgress;
            // The callback gets time left and progress right away, so a restored craft shows its
            // saved progress before its first step.
            _craftHandlers[id]?.Invoke((craftMachine.CraftTimeLeft(), currentProgress));

            _machineDict[id] = craftMachine;
            _machineDict[id].SaveState(true, craftMachine.craftingProgress);
        }


    }
}
