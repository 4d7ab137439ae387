/*
 * Recipe view built from child views, which forwards state updates to each child.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using RecipeViewBase = ui.crafting.recipes.view.baseClass.RecipeViewBase;

namespace ui.crafting.recipes.view.factory.composite
{
public abstract class RecipeViewComposite : RecipeViewBase, IDisposable
{
    /// <summary>
    /// Subclasses fill this array in their constructor.
    /// </summary>
    protected IRecipeViewBase[] recipeViewBases;
    protected RecipeViewComposite(CraftingRecipe recipe, System.Action onClick) : base(recipe, onClick)
    {
    }
    public override void UpdateState(CraftingRecipe recipeState)
    {
        foreach (var bases in recipeViewBases)
            bases.UpdateState(recipeState);
    }
    /// <summary>
    /// After Dispose the array is null, so UpdateState must not be called on this view again.
    /// </summary>
    public void Dispose() => recipeViewBases = null;
}
}
