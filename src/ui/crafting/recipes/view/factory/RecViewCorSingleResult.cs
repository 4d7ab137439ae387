/*
 * Link for results with at most one item: it builds a single-row view with the frame colour.
 */
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using RecipeViewIntakeSingleRow = ui.crafting.recipes.view.res.RecipeViewIntakeSingleRow;

namespace ui.crafting.recipes.view.factory
{
public class RecViewCorSingleResult : RecViewFactoryCorBaseCol
{
    public override IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        // Lengths 0 and 1 pass this test, and any longer result goes down the chain.
        if (recipe.result.Length < 2)
            return new RecipeViewIntakeSingleRow(recipe, onClick, RecipeViewType.Result).WithCol(clr);

        return base.Handle(recipe, onClick);
    }
}
}
