/*
 * Concrete backpack processor that builds both the ingredient storage and the result storage with
 * the base class's plain virtual-backpack factories.
 */
using logic;
using UnityEngine;

namespace world.land.environment.craft.subsys
{
    public class CraftBackpackProcessor : CraftBackpackProcessorBase
    {
        protected override VirtualBackpackBase MakeResultBackpack() => ResultVbpBasic();
        protected override VirtualBackpackBase MakeIngredBackpack() => IngredientVbpBasic();
    }
}
