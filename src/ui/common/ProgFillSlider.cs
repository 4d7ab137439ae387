using UnityEngine;
using UnityEngine.UI;

namespace ui.common
{
	/// <summary>
	/// Progress bar driven by a Slider, with a minimum fill given in the same units as the width.
	/// </summary>
	public class ProgFillSlider : ProgFillMbBase
	{
		[SerializeField] private float minAmount = 0.11f;

		/// <summary>
		/// If min amount is included, then fill won't start moving until said amount is reached.
		/// Otherwise it will lerp from said amount to 1
		/// </summary>
		[TooltipAttribute("If min amount is included, then fill won't start moving until said amount is reached. Otherwise it will lerp from said amount to 1")] 
		[SerializeField] private bool includeMinAmount = true;

		private Slider _slider;
		private float _mainSize;
		protected override void Init()
		{
			_slider = GetComponentInChildren<Slider>();
			_mainSize = _rtf.sizeDelta.x;
			// minAmount is turned into a fraction of the width, e.g. 0.11 on a width of 110 gives
			// 0.001. A width of 0 divides by zero.
			_slider.value = Mathf.Clamp(_slider.value, minAmount / _mainSize, 1);
			Debug.Log($"Main Size: {_mainSize}");
		}

		protected override void SetFillValue(float amt)
		{
			float sliderVal;
			if (includeMinAmount)
			{
				sliderVal = Mathf.Clamp(amt, minAmount / _mainSize, 1);
			}
			else
			{
				// Maps 0..1 onto min..1 so the fill moves from the start. The branch above holds
				// at the minimum until amt passes it.
				sliderVal = Mathf.Lerp(minAmount / _mainSize, 1, amt);
			}
			Debug.Log($"Set Fill Variant: {amt}, min {minAmount / _mainSize}, slider value: {sliderVal}");
			_slider.value = sliderVal;
		}
	}
}
