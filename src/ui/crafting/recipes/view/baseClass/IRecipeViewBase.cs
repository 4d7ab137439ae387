/*
 * Recipe view contract: optional tint through chainable WithCol, building a RectTransform under a
 * parent, and refreshing from a CraftingRecipe.
 */
using logic.crafting.data;
using UnityEngine;

namespace ui.crafting.recipes.view.baseClass
{
    public interface IRecipeViewBase
    {
        IRecipeViewBase WithCol(Color? clr);

        RectTransform GetView(RectTransform parent);

        void UpdateState(CraftingRecipe recipeState);
    }
}
