/*
 * Base for screen-space markers. Awake caches the camera, scales the marker to the screen width,
 * collapses it to zero height and hides it, then lets the subclass run ClassInit. Each LateUpdate
 * moves the marker to TrackTarget's screen position. Show and Hide share one coroutine that grows
 * or shrinks the height between 0 and maxH while fading alpha, and animations run one after
 * another.
 */
using System;
using System.Collections;
using core.ui;
using general.managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace ui.trackers {
    public abstract class UiTransformTracker : MonoBehaviour {

        protected Camera cam;

        protected RectTransform rtf;
        [SerializeField] Transform debugTarget;
        
        private Transform _target;
        private RectTransform _crtf;
        protected CanvasGroup _cg;

        protected float _defaultWidth;

        [SerializeField] protected float defaultScale = 1;
        [SerializeField] private float maxH = 300;

        protected bool inProgress;
        protected Button btn;
        private Vector3 _offset = Vector3.zero;
        protected float DelayBeforeHide = 1f;

        protected abstract void ClassInit();
        protected abstract void PostAddChildRoutine();

        /// <summary>
        /// Unity's bool test on _target makes an unset or destroyed target fall back to
        /// debugTarget.
        /// </summary>
        protected Transform target => !_target? debugTarget : _target;

        void Awake() {
            cam = Camera.main;
            rtf = GetComponent<RectTransform>();
            // The marker is scaled relative to a 1080-pixel-wide screen. A defaultScale of 1 on a
            // screen 2160 wide gives a scale of 2.
            rtf.localScale = Vector3.one * defaultScale * (Screen.width / 1080f);
            Init();
        }

        void Init() {
            BaseInit();
            ClassInit();
        }

        void BaseInit() {
            _defaultWidth = rtf.sizeDelta.x;
            // The marker starts collapsed, so Show can grow it from zero height.
            rtf.sizeDelta = new Vector2(_defaultWidth, 0);

            _cg = GetComponent<CanvasGroup>();
            _cg.Enable(false);

            btn = GetComponentInChildren<Button>();
            btn?.onClick.AddListener(()=> {Debug.Log("Tracker Click"); });
        }

        public void SetTarget(Transform tgt, Vector3 offset) {
            _target = tgt;
            _offset = offset;
        }

        public void SetTarget(Transform tgt) {
            // This overload leaves any offset set earlier unchanged.
            _target = tgt;
        }

        public void AddChild(GameObject prefab) {
            _crtf = Instantiate(prefab, rtf.position, rtf.rotation, rtf).GetComponent<RectTransform>();
            // Subclasses hook in here to look up components after a child is added.
            PostAddChildRoutine();
        }

        void LateUpdate() {
            rtf.anchoredPosition =  TrackTarget();
        }

        protected virtual Vector2 TrackTarget() {
            // Without a target, the marker is placed at (-5, -5).
            if (target == null) return Vector3.one * -5f;

            var t = target.position + _offset;
            return cam.WorldToScreenPoint(t);
        }

        public void Show(Action onEnd = null) {
            StartCoroutine(ShowPinPoint_C(true, onEnd));
        }


       
        public void Hide(Action onEnd = null) {
            
            StartCoroutine(ShowPinPoint_C(false, onEnd));
        }

        private IEnumerator ShowPinPoint_C(bool b, Action onEnd) {
            
            
            // While an animation is running, a new Show or Hide waits for it to end, so its onEnd
            // still fires (Remove still destroys the object).
            while (inProgress)
                yield return null; 
            inProgress = true;

            var value = 0f;
            var speed = 0.075f;



            if (!b) {
                // Only hiding waits first, for DelayBeforeHide seconds.
                yield return new WaitForSeconds(DelayBeforeHide);
            }

            while (value < 1) {
                // The value rises by 0.075 per frame and is clamped, so a full run takes 14
                // frames.
                value = Mathf.Clamp01(value + speed);

                var v = b ? value : 1 - value;
                rtf.sizeDelta = new Vector2(_defaultWidth, Mathf.Lerp(0, maxH, v));
                _cg.alpha = v;
                yield return null;
            }

            _cg.Enable(b);
            onEnd?.Invoke();
            inProgress = false;
        }

        public void Remove() {
            // The object is destroyed only after the hide animation has finished.
            Hide(()=>Destroy(this.gameObject));
        }
    }
}
