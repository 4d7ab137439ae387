/*
 * Common base for recipe views: it holds the recipe, the click callback and an optional frame
 * colour that subclasses use when they build and refresh their view.
 */
using logic.crafting.data;
using UnityEngine;

namespace ui.crafting.recipes.view.baseClass
{
    public abstract class RecipeViewBase : IRecipeViewBase
    {
        protected CraftingRecipe recipe;
        protected System.Action onClick = () => { Debug.Log("Recipe view handler not set!"); };
        /// <summary>
        /// Null is allowed and is passed on as it stands.
        /// </summary>
        protected Color? frameColor = new Color32(0, 222, 255, 191); // standard version
        
        public RecipeViewBase(CraftingRecipe recipe, System.Action onClick)
        {
            this.recipe = recipe;
            this.onClick = onClick;
        }
        /// <summary>
        /// Returns this object, so it can be chained straight after the constructor.
        /// </summary>
        public IRecipeViewBase WithCol(Color? clr)
        {
            frameColor = clr;
            return this;
        }

        public abstract RectTransform GetView(RectTransform parent);
        public abstract void UpdateState(CraftingRecipe recipeState);
    }
}
