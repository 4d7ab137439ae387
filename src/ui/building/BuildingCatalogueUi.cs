/*
 * Panel that lists every available building plan. SetHeader resets the position, builds the open
 * and close animation on the "Frame" child, and adds one catalogue element per plan from
 * BuildingManager to the grid, which Awake emptied. Appear, Hide and Toggle pass through to that
 * animation. On destroy, subscribers to OnDestroyEvent are notified and then dropped.
 */
using System;
using general.managers;
using general.managers.prefabs;
using ui.common;
using ui.crafting;
using ui.inventory;
using ui.inventory.ani;
using UnityEngine;
using Utilities;
using world.land.environment.build.data;

namespace ui.building
{
    public class BuildingCatalogueUi : MonoBehaviour, IAppearHideToggle, IOnDestroyEvent, IUiOffset
    {
        private RectTransform _rtf;
        private IAppearHideToggle _aniLogic;
        private Transform _grid;

        #region Unity Event Handling
        private void Awake()
        {
            _rtf = GetComponent<RectTransform>();
            _grid = _rtf.FindTransform("Grid");
            _grid.Clear();
        }
        
        public void SetHeader(Action<bool> onStartShow = null, Action<bool> onEndShow = null)
        {
            _rtf.anchoredPosition = Vector2.zero;
            _aniLogic = new CoroutineAniLogic(
                onStartShow, _rtf.FindComponentChild<RectTransform>("Frame"), 600, -20, onEndShow);
            
            BuildingPlan[] buildPlans = BuildingManager.I.GetBuildingPlans();
            // Each BuildingPlanElement is not stored; the click listener it adds to its prefab
            // keeps it referenced.
            foreach (var plan in buildPlans)
                new BuildingPlanElement(Instantiate(PrefabManager.I.buildCatalogueElement, 
                    _grid.position, _grid.rotation, _grid), plan);
        }

        public void Appear() => _aniLogic.Appear();

        public void Hide() => _aniLogic.Hide();

        public void Toggle() => _aniLogic.Toggle();

        public void Offset(float pad)
        {
            // Shifts the panel down by pad from where SetHeader placed it.
            _rtf.anchoredPosition -= Vector2.up * pad;
        }

        private void OnDestroy()
        {
            _aniLogic = null;
            
            OnDestroyEvent?.Invoke();
            // Clearing the event after raising it releases the subscribers, so none of them are
            // kept referenced by a destroyed panel.
            OnDestroyEvent = null;
        }

        public event Action OnDestroyEvent;
        #endregion
    }
}
