/*
 * Chain link that carries a frame colour for the views it builds.
 */
using logic.crafting.data;
using UnityEngine;
using RecipeViewBase = ui.crafting.recipes.view.baseClass.RecipeViewBase;

namespace ui.crafting.recipes.view.factory
{
public class RecViewFactoryCorBaseCol : RecViewFactoryCorBase
{
    public RecViewFactoryCorBaseCol WithCol(Color? clr)
    {
        this.clr = clr;
        return this;
    }
    /// <summary>
    /// Null is allowed. The colour is handed unchanged to the views' WithCol.
    /// </summary>
    protected Color? clr = new Color32(0, 222, 255, 191); // standard version
}
}
