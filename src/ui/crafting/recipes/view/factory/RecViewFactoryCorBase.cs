/*
 * Chain of responsibility for picking a recipe view: each link either builds a view or passes the
 * recipe on to its next link.
 */
using logic.crafting.data;
using JetBrains.Annotations;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;

namespace ui.crafting.recipes.view.factory
{
public class RecViewFactoryCorBase
{
    [CanBeNull] private RecViewFactoryCorBase _nextHandler;
    /// <summary>
    /// Returns the link it was given, so a.SetNext(b).SetNext(c) links a to b and b to c.
    /// </summary>
    public RecViewFactoryCorBase SetNext(RecViewFactoryCorBase nextHandler)
        => _nextHandler = nextHandler;
    public virtual IRecipeViewBase Handle(CraftingRecipe recipe, System.Action onClick)
    {
        // The end of the chain yields null. Since each link calls this, the error is logged once
        // for every link the recipe passed through.
        IRecipeViewBase result = _nextHandler?.Handle(recipe, onClick);
        if (result == null)
            Debug.LogError("Too many recipe items!");

        return result;
    }
}
}
