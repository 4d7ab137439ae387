/*
 * Base for recipe view factories. WithCol stores an optional frame colour and returns the factory,
 * so Create can be chained after it.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;

namespace ui.crafting.recipes.view.factory
{
    public abstract class RecipeViewFactoryBase
    {
        /// <summary>
        /// Null means no frame colour was set.
        /// </summary>
        protected Color? frameColor;

        public abstract IRecipeViewBase Create(CraftingRecipe recipe, Action onClick);

        public RecipeViewFactoryBase WithCol(Color? clr)
        {
            frameColor = clr;
            return this;
        }
    }
}
