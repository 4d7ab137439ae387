using JetBrains.Annotations;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;
using UnityEngine.UI;
using Ext = ui.common.UiGenTool;

namespace ui.crafting.recipes.view.factory.composite {
/// <summary>
/// Card for the recipe catalogue: intake, filler, stats, filler, result, laid out left to right in
/// that order.
/// </summary>
public class RecipeViewCompositeCatalogue : RecipeViewComposite
{
    /// <summary>
    /// The result view's frames take resultColor.
    /// </summary>
    public RecipeViewCompositeCatalogue(CraftingRecipe recipe, System.Action onClick, [CanBeNull] Color resultColor) : base(recipe, onClick)
    {
        recipeViewBases = new IRecipeViewBase[]
        {
            new RecipeViewIntakeFactory().Create(recipe, onClick),
            new RecipeFiller(recipe, onClick),
            new RecipeViewStatsBlock(recipe, onClick),
            new RecipeFiller(recipe, onClick, false),
            new RecipeViewResultFactory().WithCol(resultColor).Create(recipe, onClick),
        };
    }
    public override RectTransform GetView(RectTransform parent)
    {
        var root = Ext.AdjustHdiv(parent , "CompositeIntake_Root", spacing: 0);

        // Each child builds itself under the root and is marked so the layout recalculates its
        // size; a part its factory chain left null (too many items) is skipped.
        foreach (var bases in recipeViewBases)
            LayoutRebuilder.MarkLayoutForRebuild(bases?.GetView(root));

        root.localScale = Vector3.one;
        // Fixed card size of 490 by 100, set after the children are added; the root is then marked
        // for rebuild so this size is picked up.
        root.sizeDelta = new Vector2(490, 100);
        
        LayoutRebuilder.MarkLayoutForRebuild(root);
        return root;
    }
    public override void UpdateState(CraftingRecipe recipeState)
    {
        foreach (var bases in recipeViewBases)
            bases.UpdateState(recipeState);
    }
}
}
