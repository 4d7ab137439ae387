/*
 * One spoke of a radial menu. SetUpBranch rotates the node to its angle and counter-rotates the
 * inner "Pivot Point", so a button attached there keeps its orientation. It then plays a grow
 * animation that stretches the node's height from 0 to the given length, which sets how far the
 * button sits from the centre, while fading it in.
 */
using world.data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.land.environment;

namespace ui.trackers {
    [RequireComponent(typeof(CanvasGroup))]
    public class ConfigurableTrackerNode : MonoBehaviour {

        private bool _inProgress;
        [SerializeField] float angle;
        private float _defaultWidth;
        private RectTransform _rtf;
        private CanvasGroup _cg;
        private float _maxH;
        private RectTransform _pivot;
        

        void Awake() {
            _rtf = GetComponent<RectTransform>();
            _cg = GetComponent<CanvasGroup>();
            _defaultWidth = _rtf.sizeDelta.x;
            // Every later call needs these cached components, so Awake must run before
            // SetUpBranch.
            _pivot = _rtf.FindComponentChild<RectTransform>("Pivot Point");
        }

        public void SetUpBranch(float targetAngle, float maxH) {
            angle = targetAngle;
            _maxH = maxH;
            _rtf.localEulerAngles = Vector3.forward * angle;
            _pivot.localEulerAngles = -Vector3.forward * angle;
            
            Show();
        }

        protected void Show(Action onEnd = null) {
            StartCoroutine(ShowPinPoint_C(true, onEnd));
        }

        protected void Hide(Action onEnd = null) {
            StartCoroutine(ShowPinPoint_C(false, onEnd));
        }
        
        private IEnumerator ShowPinPoint_C(bool b, Action onEnd) {
            // A show or hide requested mid-animation is dropped, and its onEnd is never invoked.
            if (_inProgress) yield break;
            _inProgress = true;
            
            var value = 0f;
            // The value rises by 0.075 per frame. After 13 frames it reaches 0.975, and the 14th
            // frame clamps it to 1.
            var speed = 0.075f;

            while (value < 1) {
                value = Mathf.Clamp01(value + speed);

                // Hiding runs the same curve backwards, from 1 down to 0.
                var v = b ? value : 1 - value;
                _rtf.sizeDelta = new Vector2(_defaultWidth, Mathf.Lerp(0, _maxH, v));
                _cg.alpha = v;
                yield return null;
            }

            _cg.Enable(b);
            onEnd?.Invoke();
            _inProgress = false;
        }

        public void AddButton(InterObject config, InterDataPack dataPack) {
            config.AddButtonToPivot(_pivot, dataPack);
        }
        
        
    }
}
