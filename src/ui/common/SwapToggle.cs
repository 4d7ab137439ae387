/*
 * Makes a button act as a two-state toggle. Awake hooks the Button click to OnPointDown and shows
 * the current state without animation. Each state change sets the matching sprite at once and
 * moves the image color toward the matching color, fading it over frames when the object is
 * active. OnPointDown notifies both the C# and the UnityEvent listeners; SetNoCall changes the
 * state without telling either.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ui.common
{
    // Attaches a button and swaps sprites when pressed

    [RequireComponent(typeof(Image)), RequireComponent(typeof(Button))]
    [ExecuteInEditMode]
    public class SwapToggle : MonoBehaviour
    {
        /// <summary>
        /// Serialized so the starting state can be set in the inspector; Awake shows it.
        /// </summary>
        [SerializeField] private bool isOn;
        public Color onColor = Color.white;
        public Color offColor = Color.grey;

        public Sprite onSprite;
        public Sprite offSprite;

        private Button _button;
        private Transform _transform;
        private Image _img;
        
        public UnityEvent<bool> onClickEvent;
        public Action<bool> onClick;
        
        private void Awake()
        {
            _transform = transform;
            _img = _transform.GetComponent<Image>();
            _button = _transform.GetComponent<Button>();

            _button.onClick.AddListener(OnPointDown);

            // Passing false applies the color directly, so the first frame already shows the right
            // state.
            TrySwapSprite(false);
        }

        private void Update() { }

        private void TrySwapSprite(bool animate = true)
        {
            _img.sprite = isOn ? onSprite : offSprite;
            // A coroutine is started only on an active object, because Unity cannot run coroutines
            // on an inactive one; otherwise the final color is set at once.
            if (animate && gameObject.activeInHierarchy)
            {
                StartCoroutine(ColorTransition_C());
                return;
            }

            _img.color = isOn ? onColor : offColor;
        }

        private IEnumerator ColorTransition_C()
        {
            float value = 0;
            // At 0.02 per frame the fade takes 50 frames to reach 1.
            const float speed = .02f;
            while (value < 1)
            {
                value = Mathf.Clamp01(value + speed);
                // Blends from the previous state's color to the current one, read from isOn on
                // each frame.
                _img.color = Color.Lerp(isOn ? offColor : onColor, isOn ? onColor : offColor, value);
                yield return null;
            }
        }

        public void OnPointDown()
        {
            isOn = !isOn;
            onClick?.Invoke(isOn);
            onClickEvent?.Invoke(isOn);
            TrySwapSprite();
        }
        
        /// <summary>
        /// Sets the given state and fires both callbacks even when b equals the current value.
        /// </summary>
        public void OnPointDown(bool b)
        {
            isOn = b;
            onClick?.Invoke(isOn);
            onClickEvent?.Invoke(isOn);
            TrySwapSprite();
        }

        /// <summary>
        /// Updates the visuals only, so no listener runs; the color still fades.
        /// </summary>
        public void SetNoCall(bool b)
        {
            isOn = b;
            TrySwapSprite();
        }
    }
}
