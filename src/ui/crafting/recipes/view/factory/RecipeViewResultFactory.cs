/*
 * Builds a recipe's result view through a chain of single, double-wide and double handlers, each
 * given this factory's frame colour.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;

namespace ui.crafting.recipes.view.factory
{
    public class RecipeViewResultFactory : RecipeViewFactoryBase
    {
        public override IRecipeViewBase Create(CraftingRecipe recipe, Action onClick)
        {
            Debug.Log($"[RV] making factory of Result count [{recipe.result.Length}]");
            // The colour is applied to every link, since whichever link handles the recipe draws
            // its frame.
            RecViewFactoryCorBaseCol factoryCor = 
                new RecViewCorSingleResult().WithCol(frameColor);
            factoryCor.SetNext(new RecViewCorDoubleWideResult().WithCol(frameColor))
                .SetNext(new RecViewCorDoubleResult().WithCol(frameColor));
            // Returns whatever the chain produces; CraftMachineRecipeDisplay allows for a null
            // result.
            return factoryCor.Handle(recipe, onClick);
        }
    }
}
