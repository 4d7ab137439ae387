/*
 * Progress fills that turn a 0–1 amount into a visual. The base caches the RectTransform in Awake,
 * runs the subclass Init, and routes SetFillAmt to the subclass; this subclass resizes the fill's
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ui.common
{

	public class ProgFillMb: ProgFillMbBase
	{
		[SerializeField] private float maxSize = 100.0f;
		[SerializeField] private float minSize = 10.0f;

		private float _height;  
		protected override void Init()
		{
			_height = _rtf.sizeDelta.y;
			var grandParent = _rtf.parent.parent;
			var parent = _rtf.parent;
			var grandParentSizeDelta = grandParent.GetComponent<RectTransform>().sizeDelta;
			var mainSize = grandParentSizeDelta.x;
			Debug.Log(
				$"Filler Max Size: {mainSize}, " +
				$"name: {grandParent.name}, " +
				$"sizeDelta2: {grandParentSizeDelta},\n" +
				$"[{parent.name}] sizeDelta: {parent.GetComponent<RectTransform>().sizeDelta}");
		}

		protected override void SetFillValue(float amt)
		{
			// Width is lerped between minSize and maxSize, e.g. the defaults 10 and 100 with amt
			// 0.5 give 55; the height stays as read in Init.
			if(_rtf)_rtf.sizeDelta = new Vector2(Mathf.Lerp(minSize, maxSize, amt), _height);
		}

		private void OnDestroy()
		{
		}
	}


	public abstract class ProgFillMbBase : MonoBehaviour
	{
		protected RectTransform _rtf;

		private void Awake()
		{
			_rtf = GetComponent<RectTransform>();
			Init();
		}

		protected abstract void Init();

		public void SetFillAmt(float amt)
		{
			SetFillValue(amt);
		}

		protected abstract void SetFillValue(float amt);
	}
}
