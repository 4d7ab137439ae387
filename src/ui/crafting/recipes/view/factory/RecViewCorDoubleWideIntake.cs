/*
 * Link in the intake view chain that builds a two-row view for up to six intake items. Longer
 * intake lists go on to the next link.
 */
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;
using UnityEngine;
using RecipeViewBase = ui.crafting.recipes.view.baseClass.RecipeViewBase;

namespace ui.crafting.recipes.view.factory
{
public class RecViewCorDoubleWideIntake : RecViewFactoryCorBase
{
    public override IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        Debug.Log("[RV] DoubleWide, count: " + recipe.intake.Length);

        // This link derives from the colourless base, so no frame colour is applied here.
        if (recipe.intake.Length <= 6)
            return new RecipeViewTwoRows(
                PrefabManager.I.resourceUiItemV,
                recipe,
                onClick,
                RecipeViewType.Intake
            );

        return base.Handle(recipe, onClick);
    }
}
}
