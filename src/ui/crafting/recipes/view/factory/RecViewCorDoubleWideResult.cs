/*
 * Link in the result view chain that uses a two-row view with the frame colour for at most two
 * results, otherwise it passes on.
 */
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;
using UnityEngine;
using RecipeViewBase = ui.crafting.recipes.view.baseClass.RecipeViewBase;

namespace ui.crafting.recipes.view.factory
{
public class RecViewCorDoubleWideResult : RecViewFactoryCorBaseCol
{
    public override IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        Debug.Log("[RV] DoubleWide, count: " + recipe.result.Length);
        // Results of three or more go down the chain to later links.
        if (recipe.result.Length <= 2)
            return new RecipeViewTwoRows(
                    PrefabManager.I.resourceUiItemV,
                    recipe,
                    onClick,
                    RecipeViewType.Result
                )
                .WithCol(clr);

        return base.Handle(recipe, onClick);
    }
}
}
