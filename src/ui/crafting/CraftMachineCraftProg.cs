/*
 * Drives the crafting button that shows progress: a fill mask, a seconds-left label, and an on/off
 * look made from a background shadow and a highlight. Progress reports arrive through
 * SetFillAndSeconds, which only records a target. On each tick the static Ticker calls
 * SetFillUpdate, which eases the fill from the previous target to the new one over one second.
 * Enable switches the Button's interactable flag and starts a short coroutine fade of the on/off
 * look. The Ticker subscription made in Awake is removed in OnDestroy.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace ui.crafting
{
    [RequireComponent(typeof(Button))]
    public class CraftMachineCraftProg : MonoBehaviour
    {
        private Transform _tf;
        private TMP_Text _secondsLeftText;
        private Image _fillMask;
        private inventory.ResourceItemElement _resItemElt;

        [SerializeField] private bool debugInEditor;
        [SerializeField, Range(0, 1)] private float debugFill;
        [SerializeField, Range(0, 1)] private float debugOnOffValue;

        private Image _backInactive;
        private Image _highlight;
        private Button _btn;
        /// <summary>
        /// Resolves the Button on first use, so SetHandler works even when it is called before this
        /// component's Awake has run.
        /// </summary>
        private Button Btn => _btn ?? (_btn = GetComponent<Button>());

        private Color _highlightColor;
        private Color _backInactiveColor;
        /// <summary>
        /// A copy of the shadow colour with alpha 0, used as the fully faded end of the on/off
        /// blend.
        /// </summary>
        private Color _backInactiveColor0;
        private Color _highlightColor0;
        private float _oldFill;
        private float _newFill;
        /// <summary>
        /// The running fade coroutine, kept so that a new Enable call can stop it before starting
        /// another.
        /// </summary>
        private IEnumerator _fadeCor;

        private void Awake()
        {
            _tf = transform;
            _secondsLeftText = _tf.FindComponentChild<TMP_Text>("SecondsLeftText");
            // Shows "0 s" until the first progress report arrives.
            SetSeconds(0);

            _backInactive = _tf.FindComponentChild<Image>("Back_Shadow_3");
            _highlight = _tf.FindComponentChild<Image>("Highlight");
            _backInactiveColor = _backInactive.color;
            _backInactiveColor0 = new Color(_backInactiveColor.r, _backInactiveColor.g, _backInactiveColor.b, 0);

            _highlightColor = _highlight.color;
            _highlightColor0 = new Color(_backInactiveColor.r, _backInactiveColor.g, _backInactiveColor.b, 0.2f);

            _btn = GetComponent<Button>();

            _fillMask = _tf.FindComponentChild<Image>("FillMask");
            SetFill(0);

            _resItemElt = GetComponentInChildren<inventory.ResourceItemElement>();
            if (_resItemElt)
                _resItemElt.SetNone();

            // Ticker.OnTick is static, so this subscription outlives the object unless OnDestroy
            // removes it.
            core.scene.Ticker.OnTick += SetFillUpdate;
        }

        public void SetSeconds(int sec)
        {
            _secondsLeftText.text = $"{sec} s";
        }


        public void SetFill(float amt)
        {
            _fillMask.fillAmount = amt;
        }

        /// <summary>
        /// Only stores the new target and a one-second deadline; the fill itself moves in
        /// SetFillUpdate. The animation starts from the previous target, not from the fill
        /// currently shown.
        /// </summary>
        public void SetFillAndSeconds((int sec, float amt) tuple)
        {
            _touched = true;
            SetSeconds(tuple.sec);
            _endFillTime = Time.time + 1;
            _oldFill = _newFill;
            _newFill = tuple.amt;
        }

        float _endFillTime;
        bool _touched;

        /// <summary>
        /// Runs on every ticker tick while _touched; once the second is over it shows the reported
        /// target and stops.
        /// </summary>
        private void SetFillUpdate()
        {
            if (!_touched) return;
            if (Time.time < _endFillTime)
            {
                var left = _endFillTime - Time.time;
                // Example: a target change from 0.2 to 0.6 is reported at time 10. At time 10.25,
                // left is 0.75, so t is 0.25 and the fill is 0.3.
                SetFill(Mathf.Lerp(_oldFill, _newFill, 1 - left));

            }
            else
            {
                SetFill(_newFill);
                // Clearing the flag makes later ticks return at once until the next report
                // arrives.
                _touched = false;
            }
        }

        /// <summary>
        /// A value of 0 gives the inactive look (opaque shadow, dim highlight), and 1 gives the
        /// active one (transparent shadow, full highlight).
        /// </summary>
        public void SetOnOffState(float value)
        {
            _backInactive.color = Color.Lerp(_backInactiveColor, _backInactiveColor0, value);
            _highlight.color = Color.Lerp(_highlightColor0, _highlightColor, value);
        }

        public void Enable(bool b)
        {
            // The same state again keeps its look; a new fade ends the one still running.
            if (_btn.interactable == b && _fadeCor != null) return;
            _btn.interactable = b;
            if (_fadeCor != null) StopCoroutine(_fadeCor);
            StartCoroutine(_fadeCor = SetBtnActive_C(b));
        }

        /// <summary>
        /// Steps 0.25 per frame, so the fade takes four frames: enabling goes 0.25, 0.5, 0.75, 1,
        /// and disabling goes 0.75, 0.5, 0.25, 0.
        /// </summary>
        private IEnumerator SetBtnActive_C(bool b)
        {
            var value = 0f;
            const float speed = 0.25f;

            while (value < 1)
            {
                value = Mathf.Clamp01(value + speed);
                SetOnOffState(b ? value : 1 - value);
                yield return null;
            }
        }

        public void SetHandler(UnityAction unityHandler)
        {
            Btn.onClick.AddListener(unityHandler);
        }

        private void OnDestroy()
        {
            if (_fadeCor != null)
                StopCoroutine(_fadeCor);
            
            core.scene.Ticker.OnTick -= SetFillUpdate;
        }
    }
}
