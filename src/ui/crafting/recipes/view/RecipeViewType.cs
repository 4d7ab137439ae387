/*
 * Distinguishes the intake side of a recipe view from its result.
 */
namespace ui.crafting.recipes.view
{
    public enum RecipeViewType
    {
        Intake,
        Result
    }
}
