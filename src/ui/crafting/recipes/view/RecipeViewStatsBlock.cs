/*
 * Draws a recipe's time as text and its power and player requirements as two icons. When the
 * machine's state lacks something the recipe needs, UpdateState recolours the matching icon.
 * GetView must run before UpdateState, since GetView assigns both images.
 */
using System;
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.res;
using UnityEngine.UI;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;

namespace ui.crafting.recipes.view
{
    public class RecipeViewStatsBlock : RecipeViewBase, IDisposable
    {
        private Image _powImg;
        private Image _persImg;
        /// <summary>
        /// Icon colours: inactive when the recipe does not need the thing, active when it does, and
        /// missing when it needs it and the state lacks it.
        /// </summary>
        private Color _inactColor = new Color32(0x3F, 0xA8, 0xC0, 0x2D);
        private Color _actColor = new Color32(0x00, 0xDE, 0xFF, 0xBF);
        private Color _missingColor = new Color32(0xF0, 0x0E, 0x0F, 0xBF);

        public RecipeViewStatsBlock(CraftingRecipe recipe, Action onClick) : base(recipe, onClick)
        {
        }

        public override RectTransform GetView(RectTransform parent)
        {
            var rootView =
                Object.Instantiate(PrefabManager.I.recipeStatsBlock, parent);
            var time = rootView.FindComponentChild<TMPro.TMP_Text>("RecipeTime");
            time.text = FormatTime(recipe.productionTime);
            // Uses a smaller font for the longer minute-and-second text. Example: 125 s gives "2m
            // 5s" at size 18; 120 s gives "2m" at size 24.
            time.fontSize = recipe.productionTime >= 60 && recipe.productionTime % 60 != 0 ? 18 : 24;
            _powImg = rootView.FindComponentChild<Image>("PowImg");
            _powImg.color = ActColor(recipe.powerNeeded > 0);
            _persImg = rootView.FindComponentChild<Image>("PersonImg");
            _persImg.color = ActColor(recipe.needPlayer);

            // The prefab must carry a Button, since there is no null check here.
            var btn = rootView.GetComponent<Button>();
            btn.onClick.AddListener(() => { onClick?.Invoke(); });

            return rootView;
        }


        public override void UpdateState(CraftingRecipe recipeState)
        {
            
            
            // Shows the missing colour only when the recipe needs a player and the state reports
            // none; otherwise the plain active or inactive colour.
            _persImg.color = recipe.needPlayer && !recipeState.needPlayer  ? _missingColor : ActColor( recipe.needPlayer);

            Debug.Log($"Power needed by recipe: {recipe.powerNeeded}, Power needed by state: {recipeState.powerNeeded}");
            // Power counts as missing when the recipe needs some and the state's power is zero.
            if (recipe.powerNeeded > 0 && recipeState.powerNeeded == 0)
                _powImg.color = _missingColor;
            else
                _powImg.color = ActColor(recipe.powerNeeded > 0);
        }

        private Color ActColor(bool condition)
        {
            return condition ? _actColor : _inactColor;
        }

        private string FormatTime(int timeInSeconds)
        {
            var sec = timeInSeconds % 60;
            // Up to 60 seconds shows plain seconds, so 60 gives "60s". Above that it shows minutes
            // plus any leftover seconds, so 61 gives "1m 1s".
            return timeInSeconds <= 60
                ? $"{timeInSeconds}s"
                : $"{timeInSeconds / 60}m{(sec > 0 ? $" {sec}s" : "")}";
        }

        /// <summary>
        /// Drops the image references; the instantiated UI stays.
        /// </summary>
        public void Dispose()
        {
            _powImg = null;
            _persImg = null;
        }
    }
}
