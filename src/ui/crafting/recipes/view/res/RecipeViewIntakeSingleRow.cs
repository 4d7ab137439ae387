/*
 * Lays a recipe's components out as one horizontal row of resource elements and keeps them for
 * later UpdateState calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using general.managers.prefabs;
using logic.crafting.data;
using ui.common;
using ui.crafting.recipes.view.baseClass;
using ui.inventory;
using UnityEngine;
using UnityEngine.UI;

namespace ui.crafting.recipes.view.res
{
    public class RecipeViewIntakeSingleRow : RecipeViewIntakeResource
    {
        public RecipeViewIntakeSingleRow(CraftingRecipe recipe, Action onClick, RecipeViewType rvType) : base(
            recipe, onClick, rvType)
        {
        }

        public override RectTransform GetView(RectTransform parent)
        {
            // Creates the row container under parent, named after the view type.
            var root = UiGenTool.AdjustHdiv(parent, $"Recipe{viewType}_Root");

            var assignElements = new List<ResourceItemElement>();
            foreach (var recipeComponent in RecipeComponents())
            {
                // Zero-amount components get no element, so elements can be shorter than the
                // component list.
                if (recipeComponent.amount == 0) continue;
                var element = UnityEngine.Object.Instantiate(
                    PrefabManager.I.resourceUiItem, root);

                // Each element shows its material and amount, and its clicks go to the view's
                // onClick.
                element.SetElement((recipeComponent.matType, recipeComponent.amount),
                    () => { onClick?.Invoke(); });
                element.TrySetFrameColor(frameColor);
                assignElements.Add(element);
            }

            // Stored for UpdateState and replaced on every GetView call.
            elements = assignElements.ToArray();
            return root;
        }
    }
}
