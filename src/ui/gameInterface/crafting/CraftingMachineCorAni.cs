/*
 * Opens and closes a recipe catalogue by animating its height between minCatSize and maxCatSize,
 * flipping the LED vertically while open and raising the catalogue's canvas sorting order.
 */
using System.Collections;
using UnityEngine;
using Utilities;

namespace ui.gameInterface.crafting
{
	public class CraftingMachineCorAni : MonoBehaviour
	{
		private Transform _tf;
		private RectTransform _ledTf;
		[SerializeField] private float minCatSize;
		[SerializeField] private float maxCatSize;
		private RectTransform _catTf;
		private Canvas _catCnv;
		private bool _catToggle;
		private bool _lockAni;

		private void Awake()
		{
			_tf = transform;
			_ledTf = _tf.FindComponentChild<RectTransform>("UiLed");
			_catTf = _tf.FindComponentChild<RectTransform>("RecipeCatalogue");
			_catCnv = _catTf.GetComponent<Canvas>();
			_catCnv.sortingOrder = 5;
		}

		public void ToggleCatalogue()
		{
			if (_lockAni) return;
			_catToggle = !_catToggle;
			StartCoroutine(ShowCatalogue_C(_catToggle));
		}

		private IEnumerator ShowCatalogue_C(bool b)
		{
			_lockAni = true;
			var t = 0.0f;
			// t rises by 0.025 per frame, so a full open or close takes 40 frames.
			var speed = 0.025f;
			_ledTf.localScale = new(1, b ? -1 : 1, 1);
			if (b)
			{
				_catCnv.sortingOrder = 520;
			}

			while (t < 1)
			{
				t = Mathf.Clamp01(t + speed);
				_catTf.sizeDelta = new(_catTf.sizeDelta.x,Mathf.Lerp(minCatSize, maxCatSize, b?t:1-t));
				yield return null;
			}

			// The order drops back to 5 only after the shrink finishes, so the catalogue stays on
			// top while closing.
			if (!b) _catCnv.sortingOrder = 5;
			_lockAni = false;
		}
	}
}
