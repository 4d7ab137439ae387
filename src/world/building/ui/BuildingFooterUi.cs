/*
 * Drives a bottom panel that slides through a VisualBackPackAni on its Overlay_AniRoot child and
 * wires two size toggles to the ground node display. SetFooter must run before Appear or Toggle,
 * since both use the animation object it creates; Hide checks for null itself. The large toggle is
 * left non-interactable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ui.inventory;
using ui.inventory.ani;
using Utilities;
using general.managers;

namespace world.building.ui
{
    public class BuildingFooterUi : MonoBehaviour, IAppearHideToggle
    {
        private IBackPackUiAni _aniLogic;

        private RectTransform _rtf;
        private Toggle _toggleSmall;
        private Toggle _toggleMed;
        private Toggle _toggleLarge;

        private void Awake()
        {
            _rtf = GetComponent<RectTransform>();
        }

        public void SetFooter(Action<bool> onStartShow = null, Action<bool> onEndShow = null)
        {
            _rtf.anchoredPosition = Vector2.zero;
            _aniLogic = new VisualBackPackAni(onStartShow, _rtf.FindComponentChild<RectTransform>("Overlay_AniRoot"),
                -320f, 20f, onEndShow);

            _toggleSmall = _rtf.FindComponentChild<Toggle>("BtnSmall");
            _toggleMed = _rtf.FindComponentChild<Toggle>("BtnMed");
            _toggleLarge = _rtf.FindComponentChild<Toggle>("BtnLarge");

            _toggleLarge.interactable = false;

            // Listeners are added on every SetFooter call, so calling it again registers them
            // twice.
            _toggleSmall.onValueChanged.AddListener(WorldManager.I.groundRoot.NodeDisplay.ToggleSmall);
            _toggleMed.onValueChanged.AddListener(WorldManager.I.groundRoot.NodeDisplay.ToggleMedium);
        }

        public void Appear()
        {
            StartCoroutine(_aniLogic.Appear_C(true));
        }

        public void Hide()
        {
            if (_aniLogic != null) StartCoroutine(_aniLogic.Appear_C(false));
        }

        public void Toggle()
        {
            StartCoroutine(_aniLogic.Toggle_C());
        }


        /// <summary>
        /// A footer that never had SetFooter called has no animation object, hence the
        /// null-conditional dispose.
        /// </summary>
        private void OnDestroy()
        {
            _aniLogic?.Dispose();
            _aniLogic = null;
        }
    }
}
