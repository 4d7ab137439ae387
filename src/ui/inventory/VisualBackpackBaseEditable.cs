/*
 * Panel that slides in and out through VisualBackPackAni and wires colour and rename buttons to
 * the subclass's ChangeColor and ChangeName. PreInit runs the base lookups first, then builds the
 * animation around the child named by AniRoot(). It subscribes DestroyOnHide, so every finished
 * hide destroys the panel. VbpAppear, VbpHide and VbpToggle each start a coroutine and keep only
 * the latest one, so destroying the panel can stop it. VbpAppear reads vbp, so SetupBackPack must
 * have run before the panel is shown.
 */
using System.Collections;
using general.managers;
using logic;
using ui.inventory.ani;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.data;

namespace ui.inventory {
    public abstract class VisualBackpackBaseEditable : VisualBackpackBase {
        private Button _colorBtn, _chNameBtn;
  

        private RectTransform    _aniRoot;
        private IBackPackUiAni   _aniLogic;

        private IEnumerator _appearC;
        
        private bool _showToggle;

        [SerializeField] private TMPro.TMP_Text _captionText;
        
        protected override void PreInit(RectTransform rectTransform) {
            base.PreInit(rectTransform);
            
            string aniRoot = AniRoot();
            // An empty AniRoot() leaves _aniRoot null, and the animation still receives that
            // value.
            if (!aniRoot.IsNullOrEmpty()) {
                _aniRoot = rectTransform.FindComponentChild<RectTransform>(aniRoot);
            }
            
            // Calls whatever OnShown and OnDoneShowing hold when the animation reaches them.
            _aniLogic = new VisualBackPackAni(b => OnShown?.Invoke(b), _aniRoot, 410, 0, b => OnDoneShowing?.Invoke(b));
                

            _colorBtn = rectTransform.FindComponentChild<Button>("Colouring_Btn");
            
            _chNameBtn = rectTransform.FindComponentChild<Button>("CaptionEditBtn");

            _captionText = _captionText ?? rectTransform.FindComponentChild<TMPro.TMP_Text>("StorageText");

            if(_colorBtn) _colorBtn.onClick.AddListener(ChangeColor);
            
            if(_chNameBtn) _chNameBtn.onClick.AddListener(ChangeName);
            
            // Subscribed after the base has set OnDoneShowing up, so the handler lands in the live
            // delegate.
            OnDoneShowingSub(DestroyOnHide);
        }

        private void DestroyOnHide(bool b) {
            // The animation reports false only at the end of a hide, so a finished show keeps the
            // panel alive.
            if (!b) Destroy(gameObject);
        }

        protected override void VbpAppear() {
            // Starting this coroutine replaces _appearC, so OnDestroyItem can stop only the most
            // recent animation.
            StartCoroutine(_appearC = _aniLogic.Appear_C());
            
            _captionText.text = vbp.GetName();
        }

        protected override void VbpHide() {
            StartCoroutine(_appearC = _aniLogic.Appear_C(false));
        }
        
        protected override void VbpToggle() {
            // This flag is flipped on each call but read nowhere in this class.
            _showToggle = !_showToggle;
            StartCoroutine(_appearC = _aniLogic.Toggle_C());
        }

        protected override void OnDestroyItem() {
            base.OnDestroyItem();
            // Stops a slide that is still running so it does not keep moving a panel that is being
            // destroyed.
            if(_appearC != null) StopCoroutine(_appearC);
            
            OnDoneShowingSub(DestroyOnHide, false);
        }
    }
}
