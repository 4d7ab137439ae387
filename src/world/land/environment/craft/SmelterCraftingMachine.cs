/*
 * Smelter variant of the crafting machine. It uses the standard two-backpack processor and reports
 * the smelter type, so it draws recipes from the manager's forge list and uses the shared craft
 * pin-point. It moves physical items through the item processor and saves under the forge key.
 */
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic;
using logic.crafting.data;
using ui.trackers.nodes;
using UnityEngine;
using world.land.environment.craft.subsys;
using world.land.environment.enums;

namespace world.land.environment.craft
{
    public class SmelterCraftingMachine : CraftingMachine
    {
        protected override CraftBackpackProcessorBase MakeVbpProc()
        {
            return new CraftBackpackProcessor();
        }

        protected override InterObjectType CraftInterType() =>
            InterObjectType.SmelterForge;

        protected override CraftMachineType GetMachineType() =>
            CraftMachineType.Smelter;
        
        public override void AddResult()
        {
            itemProcessor.AddPhysicalResult();
        }

        public override bool TryTakeIngredients()
        {
            return itemProcessor.TakePhysicalIngredients();
        }

        protected override SaveSystemKeys CraftSaveKey()
        {
            return SaveSystemKeys.CraftForges;
        }
    }
}
