/*
 * Moves items between a machine's backpacks according to its current recipe. It checks that the
 * ingredient storage covers every intake component, removes those amounts, and adds the result
 * components to the result storage. The recipe is read from the machine on each call, so a recipe
 * change applies at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using world.data;
using world.land.environment.craft;

namespace world.land.environment.craft.subsys
{
    public class CraftMachineItemProcessor
    {
        private readonly CraftingMachine _machine;
        private readonly CraftBackpackProcessorBase _backpackProc;

        public CraftMachineItemProcessor(CraftBackpackProcessorBase backpackProcessor, CraftingMachine machine)
        {
            _backpackProc = backpackProcessor;
            _machine = machine;
        }
        
        public void AddPhysicalResult()
        {
            Debug.Log($"Try Add Result to {_machine.tag}");
            foreach (var component in _machine.currRecipe.result)
            {
                _backpackProc.resultVbp
                    .AddItem(component.matType, component.amount);
            }
        }

        public bool TakePhysicalIngredients()
        {
            // Checking first means nothing is removed unless every component can be covered.
            if (HasAllItems(_backpackProc.storVbp.resItems))
            {
                for (var index = 0; index < _machine.currRecipe.intake.Length; index++)
                {
                    var recipeComponent = _machine.currRecipe.intake[index];
                    _backpackProc.storVbp
                        .RemoveItem(recipeComponent.matType, recipeComponent.amount);
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// An empty storage never counts as complete, even for a recipe with no intake. Otherwise
        /// each intake component needs at least its amount: 3 iron held against 3 needed passes,
        /// while 2 fails.
        /// </summary>
        public bool HasAllItems(Dictionary<ResMatType, int> obj) => 
            obj.Count > 0 && _machine.currRecipe.intake.All(
                irc => obj.Keys.Contains(irc.matType) 
                       && !(obj.GetValueOrDefault(irc.matType) < irc.amount));
    }
}
