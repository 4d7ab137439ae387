/*
 * Builds the small connector between recipe parts, showing either a plus sign or an arrow, and
 * forwards clicks when the prefab has a Button.
 */
using System;
using general.managers.prefabs;
using logic.crafting.data;
using ui.crafting.recipes.view.baseClass;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace ui.crafting.recipes.view
{
    public class RecipeFiller : RecipeViewBase
    {
        private readonly bool _isPlus;

        public RecipeFiller(CraftingRecipe recipe, Action onClick, bool isPlus = true) : base(recipe, onClick)
        {
            _isPlus = isPlus;
        }

        public override RectTransform GetView(RectTransform parent)
        {
            var fillr = UnityEngine.Object.Instantiate(
                PrefabManager.I.recipeFiller, parent);

            var imgPlus = fillr.FindComponentChild<Image>("PlusImg");
            var imgArrow = fillr.FindComponentChild<Image>("ArrowImg");

            // Exactly one of the two images stays visible: the plus when _isPlus is set, the arrow
            // otherwise.
            if (_isPlus)
                imgArrow.enabled = false;
            else
                imgPlus.enabled = false;

            var btn = fillr.GetComponent<Button>();

            // A prefab without a Button is returned as is, with no click handling.
            if (btn== null) return fillr;
            btn.onClick.AddListener(()=>{ onClick?.Invoke();});

            return fillr;
        }

        /// <summary>
        /// The connector has no state to show, so updates do nothing.
        /// </summary>
        public override void UpdateState(CraftingRecipe recipeState)
        {
        }
        
       
    }
}
