/*
 * Splits a recipe's components into two horizontal rows stacked in a vertical container, with the
 * larger half on top. The created elements are kept for UpdateState. The element prefab and the
 * row spacing come from the constructor.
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
    public class RecipeViewTwoRows : RecipeViewIntakeResource
    {
        private readonly ResourceItemElement _prefab;
        private readonly int _hSpacing;

        public RecipeViewTwoRows(ResourceItemElement prefab, CraftingRecipe recipe, Action onClick,
            RecipeViewType viewType, int hSpacing = 0) : base(recipe, onClick, viewType)
        {
            _prefab = prefab;
            _hSpacing = hSpacing;
        }

        public override RectTransform GetView(RectTransform parent)
        {
            var root = UiGenTool.AdjustVdiv(parent, $"Recipe{viewType}_VRoot");
            var components = RecipeComponents();

            // The top row takes the rounded-up half. Example: 5 components give halfInd 3, so rows
            // of 3 and 2. One component gives rows of 1 and 0, and the empty second row is still
            // created.
            var halfInd = components.Length - components.Length / 2;
            var divIntake = new[]
                { components.Take(halfInd).ToArray(), components.Skip(halfInd).ToArray() };

            var assignElements = new List<ResourceItemElement>();
            // The jagged array always has exactly two rows.
            for (int i = 0; i < divIntake.GetLength(0); i++)
            {
                var horizRoot =
                    UiGenTool.AdjustHdiv(root, $"Recipe{viewType}_HRoot_{i}", _hSpacing,
                        new RectOffset());

                foreach (var recipeComponent in divIntake[i])
                {
                    // Zero amounts are skipped, so there may be fewer elements than components.
                    if (recipeComponent.amount == 0) continue;
                    var element = UnityEngine.Object.Instantiate(_prefab, horizRoot);
                    // A negative amount passes the check above and yields an inactive element.
                    element.gameObject.SetActive(recipeComponent.amount> 0);
                    element.SetElement((recipeComponent.matType, recipeComponent.amount),
                        () => { onClick?.Invoke(); });
                    element.TrySetFrameColor(frameColor);
                
                    assignElements.Add(element);
                }

                // Each row, and then the root, is marked so the layout recomputes sizes for the
                // new elements.
                LayoutRebuilder.MarkLayoutForRebuild(horizRoot);
            }

            LayoutRebuilder.MarkLayoutForRebuild(root);
            elements = assignElements.ToArray();
            return root;
        }
    }
}
