/*
 * Builds a recipe's intake view by passing it into a chain of single-row, double-wide and
 * double-row handlers.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;

namespace ui.crafting.recipes.view.factory
{
    public class RecipeViewIntakeFactory : RecipeViewFactoryBase
    {
        public override IRecipeViewBase Create(CraftingRecipe recipe, Action onClick)
        {
            Debug.Log($"[RV] making factory of intake count [{recipe.intake.Length}]");
            // Each call builds a fresh chain. The links are created without WithCol, so a
            // frameColor set on this factory does not reach them.
            RecViewCorSingleIntake factoryCor =
                new RecViewCorSingleIntake();
            factoryCor.SetNext(new RecViewCorDoubleWideIntake())
                .SetNext(new RecViewCorDoubleIntake());
            return factoryCor.Handle(recipe, onClick);
        }
    }
}
