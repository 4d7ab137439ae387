/*
 * First-fit link that gives intakes of up to three items a single-row view.
 */
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;

namespace ui.crafting.recipes.view.factory
{
public class RecViewCorSingleIntake : RecViewFactoryCorBase
{
    public override IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        // Four or more intake items go to the next link.
        if (recipe.intake.Length <= 3)
            return new RecipeViewIntakeSingleRow(recipe, onClick, RecipeViewType.Intake);

        return base.Handle(recipe, onClick);
    }
}
}
