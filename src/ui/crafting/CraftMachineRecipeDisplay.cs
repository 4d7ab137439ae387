/*
 * Fills three grids with recipe views: the selected recipe's intake, its result, and a catalogue
 * of recipes to choose from. Each Display call clears its grids and builds fresh views. The intake
 * view is kept so Update can later push the machine's current contents into it. Catalogue entries
 * call back with their recipe when clicked, while the current-recipe views ignore clicks.
 */
using System;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.factory;
using ui.crafting.recipes.view.factory.composite;
using UnityEngine;
using Utilities;

namespace ui.crafting
{
    public class CraftMachineRecipeDisplay : IDisposable
    {
        private RectTransform _currIntakeGrid;
        private RectTransform _currResultGrid;
        private RectTransform _catalogueGrid;
        private Color32 _altClr;
        private IRecipeViewBase _intakeView;
        private IRecipeViewBase _resultView;

        public CraftMachineRecipeDisplay(RectTransform currIntakeGrid, RectTransform currResultGrid,
            RectTransform catalogueGrid, Color32 altClr)
        {
            _currIntakeGrid = currIntakeGrid;
            _currResultGrid = currResultGrid;
            _catalogueGrid = catalogueGrid;
            _altClr = altClr;

            // Starts from empty grids so no leftover children of the prefab stay visible.
            _currIntakeGrid.Clear();
            _currResultGrid.Clear();
            _catalogueGrid.Clear();
        }

        public void DisplayCurrentRecipe(CraftingRecipe currRecipe)
        {
            _currIntakeGrid.Clear();
            _currResultGrid.Clear();

            _intakeView = new RecipeViewCompositeCurrentIntake(currRecipe, () => { });

            // The result factory picks a layout from the result count; the null-conditional below
            // skips drawing when it returns no view.
            _resultView = new RecipeViewResultFactory().WithCol(_altClr).Create(currRecipe, () => { });
            _intakeView.GetView(_currIntakeGrid);
            _resultView?.GetView(_currResultGrid);
        }

        public void DisplayCatalogueItems(CraftingRecipe currRecipe, CraftingRecipe[] otherRecipes,
            Action<CraftingRecipe> onSelectRecipe)
        {
            _catalogueGrid.Clear();
            // Catalogue layout: a header, the current recipe, a second header, then every recipe
            // from otherRecipes in array order.
            common.separators.TextHeaderSep.Create(_catalogueGrid, "t_curr_rec");
            InstCatalogueRecipe(currRecipe, _catalogueGrid, _altClr, onSelectRecipe);
            common.separators.TextHeaderSep.Create(_catalogueGrid, "t_recipes");
            foreach (var otherRecipe in otherRecipes)
                InstCatalogueRecipe(otherRecipe, _catalogueGrid, _altClr, onSelectRecipe);
        }


        private void InstCatalogueRecipe(CraftingRecipe recipe, RectTransform catalogueGrid, Color32 altClr,
            Action<CraftingRecipe> onSelectRecipe)
        {
            // The lambda captures this recipe, so each entry reports its own recipe. The view
            // object itself is discarded once its UI is built.
            var _ = new RecipeViewCompositeCatalogue(recipe, () => { onSelectRecipe?.Invoke(recipe); }, altClr)
                .GetView(catalogueGrid);
        }

        /// <summary>
        /// Only the intake view is refreshed. DisplayCurrentRecipe must have run first, or
        /// _intakeView is null.
        /// </summary>
        public void Update(CraftingRecipe recipeState)
        {
            Debug.Log($"Try to update Recipe View, intakes: \n{_intakeView}");
            _intakeView.UpdateState(recipeState);
        }

        /// <summary>
        /// Drops references only; the UI objects in the grids are not destroyed here.
        /// </summary>
        public void Dispose()
        {
            _currIntakeGrid = null;
            _currResultGrid = null;
            _catalogueGrid = null;
            _intakeView = null;
            _resultView = null;
        }
    }
}
