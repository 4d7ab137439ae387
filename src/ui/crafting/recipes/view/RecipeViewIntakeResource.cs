/*
 * Base for recipe views made of resource item elements. Subclasses fill elements in GetView, and
 * UpdateState hands the current state's intake to each element.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.inventory;
using UnityEngine;

namespace ui.crafting.recipes.view
{
    public abstract class RecipeViewIntakeResource : RecipeViewBaseTyped
    {
        protected ResourceItemElement[] elements;

        protected RecipeViewIntakeResource(CraftingRecipe recipe, Action onClick, RecipeViewType viewType) : base(
            recipe, onClick, viewType)
        {
        }

        public override void UpdateState(CraftingRecipe recipeState)
        {
            // If called before GetView, or after a view that produced no elements, this logs an
            // error and does nothing.
            if (elements == null || elements.Length == 0)
            {
                Debug.LogError(ToString() + " Elements not set!");
                return;
            }


            foreach (var element in elements)
            {
                // Each element receives the full intake array, not just its own entry.
                element.UpdateState(recipeState.intake);
            }
        }
        
    }
}
