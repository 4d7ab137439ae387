/*
 * A chain link that lays out an intake in two rows with spacing 8, using the resourceUiItemHG
 * prefab and the link's colour.
 */
using System;
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;
using UnityEngine;

namespace ui.crafting.recipes.view.factory
{
    public class RecViewCorDoubleIntake : RecViewFactoryCorBaseCol
    {
        public override IRecipeViewBase Handle(CraftingRecipe recipe, Action onClick)
        {
            // Handles every recipe that reaches it, with no condition.
            Debug.Log($"[RV] Double, count: {recipe.intake.Length}");
            // More than ten items only logs an error; the view is still built.
            if (recipe.intake.Length > 10)
                Debug.LogError("Too many recipe items!");
            return new RecipeViewTwoRows(
                PrefabManager.I.resourceUiItemHG, recipe, onClick,
                RecipeViewType.Intake, 8).WithCol(clr);
        }
    }
}
