/*
 * Link in the result view chain that handles up to four results with a two-row view and the
 * chain's frame colour. Larger results go on to the next link.
 */
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;
using UnityEngine;
using RecipeViewBase = ui.crafting.recipes.view.baseClass.RecipeViewBase;

namespace ui.crafting.recipes.view.factory
{
public class RecViewCorDoubleResult : RecViewFactoryCorBaseCol
{
    public override IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        Debug.Log("[RV] Double, count: " + recipe.result.Length);

        // The 8 is passed through to the two-row view. For 5 or more results, this link hands off.
        if (recipe.result.Length <= 4)
            return new RecipeViewTwoRows(
                    PrefabManager.I.resourceUiItemHG, 
                    recipe,
                    onClick,
                    RecipeViewType.Result,
                    8
                )
                .WithCol(clr);

        return base.Handle(recipe, onClick);
    }
}
}
