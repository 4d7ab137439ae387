/*
 * Button that flips an on/off state on each click and shows it through colors and a shadow sprite
 * instead of the button's own transition.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

namespace ui.gameInterface.common
{
	[RequireComponent(typeof(Image),typeof(Button))]
	public class UiInverseToggle : MonoBehaviour
	{
		[SerializeField] private Color offColor;
		[SerializeField] private Color onColor;
		[SerializeField] private Sprite shadowOn;
		[SerializeField] private Sprite shadowOff;
		private Transform _rtf;
		private Button _btn;
		private bool _state;
		private Image _icon;
		private Image _btnImage;
		private Image _shadow;

		private void Awake()
		{
			_rtf = transform;
			_btn = GetComponent<Button>();
			// With no transition the Button does not tint over the colors set in ChangeState.
			_btn.transition = Selectable.Transition.None;
			_btn.onClick.AddListener(() => ChangeState(!_state));
			_icon = _rtf.FindComponentChild<Image>("Icon");
			_btnImage = _rtf.FindComponentChild<Image>("Button Image");
			_shadow = _rtf.FindComponentChild<Image>("Shadow");
		}

		public void SetHandler(UnityAction handler)
		{
			_btn.onClick.AddListener(handler);
		}

		public void SetState(bool b)
		{
			ChangeState(b);
		}

		private void ChangeState(bool b)
		{
			_state = b;
			// When on, the button image is halfway between onColor and offColor and the icon uses
			// onColor; when off, the image uses onColor and the icon offColor.
			_btnImage.color = _state ? Color.Lerp(onColor, offColor, 0.5f) : onColor;
			_icon.color = !_state ? offColor : onColor;
			_shadow.sprite = !_state ? shadowOff : shadowOn;
		}
	}
}
