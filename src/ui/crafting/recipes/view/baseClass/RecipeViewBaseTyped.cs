/*
 * Recipe view bound to one side of a recipe, chosen by the view type given to its constructor.
 */
using logic.crafting.data;

namespace ui.crafting.recipes.view.baseClass
{
    public abstract class RecipeViewBaseTyped : RecipeViewBase
    {
        private readonly RecipeViewType _viewType;
        protected RecipeViewType viewType => _viewType;
        protected RecipeViewBaseTyped(CraftingRecipe recipe,System.Action onClick, RecipeViewType viewType) : base(recipe,onClick)
        {
            _viewType = viewType;
        }
        protected RecipeComponent[] RecipeComponents()
        {
            // Intake and Result map to the recipe's matching arrays. Any other view type gets an
            // empty array, so callers can loop over it without a null check.
            return _viewType switch
            {
                RecipeViewType.Intake => recipe.intake,
                RecipeViewType.Result => recipe.result,
                _ => new RecipeComponent[0]
            };
        }
    }
}
