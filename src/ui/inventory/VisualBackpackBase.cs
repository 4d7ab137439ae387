/*
 * Adds a count readout, a fill bar, a search button and appear/hide/toggle entry points to the
 * basic item grid panel. PreInit looks up any UI references not assigned in the inspector.
 * OnUpdateAmountInit runs once a backpack is attached: it subscribes to amount and fill changes
 * and pushes the current values at once. Appear, Hide and Toggle only forward to abstract hooks,
 * so the subclass decides the motion. OnDestroyItem undoes the subscriptions and clears both
 * callbacks.
 */
using System;
using general.managers;
using logic;
using TMPro;
using ui.common;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.data;

namespace ui.inventory {
    public abstract class VisualBackpackBase : VisualBackpackLiteBase, IAppearHideToggle {
        [SerializeField] private TMP_Text            _currAmt;
        [SerializeField] private TMP_Text            _searchTxt;
        [SerializeField] private common.ProgFillMbBase _progBar;
        [SerializeField] private Button        _searchBtn;
        
        private bool _hasLimitText;
        
        
        /// <summary>
        /// Both callbacks start as no-op lambdas, so invoking them works before anyone subscribes.
        /// </summary>
        public Action<bool> OnDoneShowing = _ => {};
        public Action<bool> OnShown       = _ => {};
        protected abstract string AniRoot();

        protected abstract void ChangeName();
        protected abstract void ChangeColor();
        
        protected abstract void OnDestroyBackPackUi();
        
        protected override void PreInit(RectTransform rectTransform) {
            // Inspector values take precedence. The named child is searched only when the field is
            // unset.
            _currAmt = _currAmt ?? rectTransform.FindComponentChild<TMP_Text>("Amount_Linit_Txt");
            
            // Cached so that TextAmountChange skips its work on panels without a limit label.
            _hasLimitText = _currAmt != null;
            
            _progBar = _progBar ?? rectTransform.FindComponentChild<ProgFillMb>("ProgBar_FillImg");

            _searchBtn = _searchBtn ?? rectTransform.FindComponentChild<Button>("Search_Button");

            // The listener is added here once per Awake.
            if(_searchBtn) _searchBtn.onClick.AddListener(OpenFilterOptions);

        }

        public void OnDoneShowingSub(Action<bool> action, bool sub = true) {
            if (sub) OnDoneShowing += action;
            else OnDoneShowing -= action;
        }

        /// <summary>
        /// Subscribing first and then pushing the current fill and amount keeps the display correct
        /// without waiting for the first change event.
        /// </summary>
        protected override void OnUpdateAmountInit() {
            vbp.events.OnAmountSub(TextAmountChange);
                
            if (_progBar) {

                vbp.events.OnFillSub(_progBar.SetFillAmt);
                    
                _progBar.SetFillAmt(vbp.CurrentFill());
            }
            
            TextAmountChange(vbp.CurrentAmount());
        }


        private void OpenFilterOptions() {
            Debug.Log($"Open Filter Options");
        }

        public void ChangeCaption(string newCaption) {
            Debug.LogError($"{"ChangeCaption".Col(ClrUtil.Method)} Not implemented yet");
        }

        private void TextAmountChange(int v) {
            // Example: 12 items in a backpack with MaxCapacity 50 shows "12/50".
            if(_hasLimitText) _currAmt.text = $"{v}/{vbp.MaxCapacity}";
        }


        protected override void OnDestroyItem() {
            base.OnDestroyItem();
            // Removes the same handlers OnUpdateAmountInit added. The checks cover a panel
            // destroyed before SetupBackPack ever ran.
            if (vbp != null) vbp.events.OnAmountSub(TextAmountChange, false);
            if (vbp != null && _progBar) vbp.events.OnFillSub(_progBar.SetFillAmt, false);
            // Dropping the delegates releases every subscriber together, including those added
            // with OnDoneShowingSub.
            OnShown = null;
            OnDoneShowing = null;
        }
        
        public void Appear() {
            VbpAppear();
        }


        public void Hide() {
            VbpHide();
        }

        public void Toggle() {
            VbpToggle();
        }
        
        protected abstract void VbpAppear();

        protected abstract void VbpHide();

        protected abstract void VbpToggle();

        /// <summary>
        /// Subtracting shifts the panel down: an offset of 20 lowers anchoredPosition.y by 20, and
        /// a negative offset raises it.
        /// </summary>
        public void Offset(float offset) {
            Rtf.anchoredPosition -= Vector2.up * offset;
        }
    }
}
