/*
 * LED whose brightness follows an on/off target. Enable writes 1 or 0 to a target value, Awake
 * builds a SmootherF over the target and a watched value, and each change of the watched value is
 * written to the ColorNode group's alpha.
 */
using core.smoother;
using core.x.prop;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace ui.gameInterface.common
{
	public class UiLedIndicator : MonoBehaviour
	{
		[SerializeField] private Color mainColor = Color.cyan;
		private Transform _tf;
		private CanvasGroup _ledCg;
		private Image _mainLed;
		private AVar<float> _watcher = new (0);
		private AVar<float> _tgtAlpha = new (0);
		private bool _isOn;
		private Image _ledHighlight;
		private SmootherF _smoother;
		private ASink<float> _mapAlpha;

		private void Awake()
		{
			_tf = transform;
			_ledCg = _tf.FindComponentChild<CanvasGroup>("ColorNode");
			_mainLed = _tf.FindComponentChild<Image>("UiLedColor");
			_ledHighlight = _tf.FindComponentChild<Image>("UiLedHighLight");
			_smoother = new(_tgtAlpha, _watcher, 0.25);
			_mapAlpha = _watcher.MapAction(v => _ledCg.alpha = v);
			_tgtAlpha.MapAction(v => Debug.Log($"Target Alpha: {v}"));
			SetColor(mainColor);
		}

		public void SetColor(Color clr)
		{
			_mainLed.color = clr;
			// The highlight keeps the LED's hue at half opacity.
			_ledHighlight.color = new(clr.r, clr.g, clr.b, 0.5f);
		}

		public void Enable(bool setOn)
		{
			_isOn = setOn;
			_tgtAlpha.Set(_isOn?1:0);
		}

		[ContextMenu("Toggle")]
		public void Toggle()
		{
			Enable(!_isOn);
		}

		private void OnDestroy()
		{
			// Destroys the reactive values, the smoother and the alpha mapping together when the
			// LED is removed.
			_watcher?.Destroy();
			_watcher = null;
			_smoother?.Destroy();
			_tgtAlpha?.Destroy();
			_mapAlpha?.Destroy();
		}
	}
}
