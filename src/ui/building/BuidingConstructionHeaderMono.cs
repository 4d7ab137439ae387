/*
 * Drives the construction panel for one building site. Awake finds the child widgets, SetHeader
 * resets the position and builds the slide animation, and SetConstructionUi binds the panel to a
 * BuildingBlueprint. Once bound, the site's built-in-component and progress events keep the
 * ingredient grid and progress bar current. The site's first backpack storage fills the backpack
 * view, and the build button calls the site's StartBuild. Destroying the panel raises
 * OnDestroyEvent, which removes those event handlers. SetHeader must run before Appear, Hide or
 * Toggle, because they use the animation logic it creates.
 */
using System;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic.crafting.data;
using ui.common;
using ui.common.separators;
using ui.crafting;
using ui.crafting.recipes.view.baseClass;
using ui.crafting.recipes.view.factory.composite;
using ui.inventory;
using ui.inventory.ani;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.building.scene;
using world.land.environment.build.data;

namespace ui.building
{
    public class BuidingConstructionHeaderMono : MonoBehaviour, IAppearHideToggle, IOnDestroyEvent, IUiOffset
    {
        private RectTransform _rtf;
        private RectTransform _aniRoot;
        private CoroutineAniLogic _aniLogic;

        private RectTransform _recipeGrid;
        
        private BuildingPlan _plan; 
        private RecipeViewCompositeCurrentIntake _intakeView;

        private VisualBackpackLiteBase _constructionBackPack;
        
        private Button _btn;

        private ProgFillSlider _progFill;
        

        #region Unity Event Handling
        private void Awake()
        {
            _rtf = GetComponent<RectTransform>();
            _recipeGrid = _rtf.FindComponentChild<RectTransform>("ResourceLeft_Grid");
            // The grid starts empty so that only views built by RecipeIngredientsUpdate fill it.
            _recipeGrid.Clear();
            _btn = _rtf.FindComponentChild<Button>("BuildBtn");
            _progFill = GetComponentInChildren<ProgFillSlider>();
            _constructionBackPack = _rtf.FindComponentChild<VisualBackpack>("GenericFrame_ScrollView_Backpack");
            
            Debug.Log("_constructionBackPack: " + _constructionBackPack.IsNull());
        }
        
        /// <summary>
        /// Puts the panel back at the anchor origin, so Offset calls must come after this one.
        /// </summary>
        public void SetHeader(Action<bool> onStartShow = null, Action<bool> onEndShow = null)
        {
            _rtf.anchoredPosition = Vector2.zero;
            _aniLogic = new CoroutineAniLogic(
                onStartShow, _rtf.FindComponentChild<RectTransform>("AniRoot"), 720f, 0f, onEndShow);
        }

        public void Appear() => _aniLogic.Appear();

        public void Hide() => _aniLogic.Hide();

        public void Toggle() => _aniLogic.Toggle();

        /// <summary>
        /// Moves the panel down by pad from its current position; for example, y 0 with pad 40
        /// gives y -40.
        /// </summary>
        public void Offset(float pad)
        {
            _rtf.anchoredPosition -= Vector2.up * pad;
        }
        private void OnDestroy()
        {
            _aniLogic = null;
            OnDestroyEvent?.Invoke();
        }

        public event Action OnDestroyEvent;

        /// <summary>
        /// _plan is assigned before the first RecipeIngredientsUpdate because that method copies
        /// _plan.
        /// </summary>
        public void SetConstructionUi(BuildingBlueprint interObj)
        {
            _plan = interObj.GetPlan();
            RecipeIngredientsUpdate(interObj.builtInComponents);
            
            interObj.events.OnBuiltInChangeSub(RecipeIngredientsUpdate, true);
            interObj.events.OnProgressChangeSub(_progFill.SetFillAmt, true);

            // Restores the saved progress for this site's map layer and coordinates, so the bar is
            // right before any progress event fires.
            _progFill.SetFillAmt(
                SaveSystem.GetConstructionState(interObj.mapLayerKey, interObj.CoordPair()).currentItemProgress);

            // Create new disposer if there are more elements added 
            // A finished site is destroyed before its panel and drops its events.
            OnDestroyEvent += () =>
            {
                // The same handlers are passed with false to undo the subscriptions made with true
                // above.
                interObj.events?.OnBuiltInChangeSub(RecipeIngredientsUpdate, false);
                interObj.events?.OnProgressChangeSub(_progFill.SetFillAmt, false);
            };
 
            // Construction storage setup
            _constructionBackPack.SetupBackPack(interObj.GetBackpackStorages()[0]);
            
            _btn.onClick.AddListener(interObj.StartBuild);
        }
        #endregion

        #region Construction Header Recipe Constructors

        /// <summary>
        /// Rebuilds the ingredient grid from scratch on each change, using params so it can also
        /// run with no components.
        /// </summary>
        private void RecipeIngredientsUpdate(params RecipeComponent[] builtInComponents) 
        { 
            _recipeGrid.Clear();
            // Builds the recipe from _plan.Copy() rather than from _plan, so AsRecipe runs against
            // the copy.
            var fullCopy = _plan.Copy();
            _intakeView = new RecipeViewCompositeCurrentIntake(fullCopy.AsRecipe(builtInComponents), () => { });
            _intakeView.GetView(_recipeGrid);
        }
        #endregion
    }
}
