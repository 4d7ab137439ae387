/*
 * Bottom-panel UI. PlayerFooterUi finds the backpack button and the build button under a footer
 * transform and connects them, so showing the backpack force-closes the build footer.
 * FooterBuildButton toggles a building footer panel, which it requests from a caller-supplied
 * factory each time the toggle turns on.
 */
using logic;
using System;
using world.building.ui;

namespace ui.gameInterface
{
    using ui.gameInterface.inventory;
    using ui.inventory;
    using UnityEngine;
    using UnityEngine.UI;
    using Utilities;

    public class FooterBuildButton : ButtonWithOuterToggle
    {
        private IAppearHideToggle _bfu;

        private bool _shown;

        private Action<bool> _handler;

        /// <summary>
        /// Each toggle-on asks func for the panel and keeps it in _bfu; a toggle-off hides the last
        /// panel kept. If the factory returns null, nothing is shown or hidden for that event.
        /// </summary>
        public void SetButton(Func<bool, BuildingFooterUi> func)
        {
            _handler = b =>
            {
                Debug.Log("BFU Create");

                if(b)
                    _bfu = func?.Invoke(true);

                if (_bfu == null)
                    return;

                if(b)
                    _bfu?.Appear();
                else
                    _bfu?.Hide();
            };

            
            // The listener reads _handler when the event fires, so it runs the handler stored by
            // the latest SetButton call.
            btn.onValueChanged.AddListener(b =>
            {
                _shown = b;
                _handler?.Invoke(b);
            });
        }
        
        protected override void PostInit()
        {
            // Replaces the Toggle found by the base Init with the one on this same object.
            btn = GetComponent<Toggle>();
            btn.onValueChanged.AddListener(b =>
            {
                Debug.Log("Build Footer CLICK!!! " + b.ColBool());
            });
        }

        public override void ForceUntoggle()
        {
            // Clears the toggle without notifying, so the SetButton listener doesn't run and
            // _shown keeps its previous value.
            _bfu?.Hide();
            btn.SetIsOnWithoutNotify(false);
        }
    }

    /// <summary>
    /// Компонетн всей нижней панели
    /// UI интерфейса
    /// </summary>
    public class PlayerFooterUi
    {
        private readonly Transform _tf;

        private readonly BackPackButtonIndicator _backPackBtn;

        private readonly FooterBuildButton _buildBtn;

        public PlayerFooterUi(Transform tf)
        {
            _tf = tf;

            var walkingScreen = _tf.FindComponentChild<RectTransform>("Footer_Screen");

            
            var uiManager = general.managers.UiManager.I;
            
            _backPackBtn = _tf.FindComponentChild<BackPackButtonIndicator>("BackpackBtn_Act");
            _buildBtn = _tf.GetComponentInChildren<FooterBuildButton>();
            
            // Lifts the footer screen by the UI manager's bottom padding.
            walkingScreen.anchoredPosition += uiManager.PadB*Vector2.up;
        }


        public void SetBackPack(VirtualBackpackBase vbp, PlayerBackpack backPack, Action<bool> onBackPackToggle)
        {
            _backPackBtn.SetBackPack(vbp, backPack, onBackPackToggle, HideOther);
        }

        /// <summary>
        /// Showing the backpack closes the build footer.
        /// </summary>
        private void HideOther(bool b)
        {
            if (b)
                _buildBtn.ForceUntoggle();
        }

        public void OpenBuildUI(Func<bool, BuildingFooterUi> instFooterUi)
        {
            _buildBtn.SetButton(instFooterUi);
        }

        public void CloseBuildUi(core.ui.modules.BuildUiElements buildUiElements)
        {
            _buildBtn.ForceUntoggle();
        }
    }

    public class UiTestPlaceholder : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
