/*
 * Lays out the recipe's intake, a filler and a stats block side by side under one horizontal root.
 * Recipe updates go to each of these parts through the inherited UpdateState.
 */
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine;
using UnityEngine.UI;
using Ext = ui.common.UiGenTool;

namespace ui.crafting.recipes.view.factory.composite
{
public class RecipeViewCompositeCurrentIntake : RecipeViewComposite
{
    public RecipeViewCompositeCurrentIntake(CraftingRecipe recipe, System.Action onClick) : base(recipe, onClick)
    {
        // The array order is the order the parts appear left to right. The intake part comes from
        // the intake factory chain.
        recipeViewBases = new IRecipeViewBase[]
        {
            new RecipeViewIntakeFactory().Create(recipe, onClick),
            new RecipeFiller(recipe, onClick),
            new RecipeViewStatsBlock(recipe, onClick),
        };
    }
    public override RectTransform GetView(RectTransform parent)
    {
        var root = Ext.AdjustHdiv(parent , "CompositeIntake_Root", spacing: 0);

        // Each part builds itself under the root, and its returned rect is marked so the layout
        // recalculates its size.
        foreach (var bases in recipeViewBases)
            LayoutRebuilder.MarkLayoutForRebuild(bases.GetView(root));

        // The root's scale is set to one and its size to 490 by 100 after the children are added.
        root.localScale = Vector3.one;
        root.sizeDelta = new Vector2(490, 100);
        
        // The root is marked last, so its layout takes in the sizes of the children that were just
        // marked.
        LayoutRebuilder.MarkLayoutForRebuild(root);
        return root;
    }
}
}
