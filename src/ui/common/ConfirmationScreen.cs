/*
 * One reusable dialog that shows a confirmation with yes/no callbacks, a plain notice, or an
 * error. Each Enable method first runs Init, which shows the canvas group, moves the window to the
 * last sibling so it draws above its siblings, and hides the error overlay. It then sets the
 * message, picks the confirm or notice grid, and tints the indicators and sets the animator speed
 * for that kind. YesAction and NoAction hide the window, then run the stored callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace ui.common
{
	public class ConfirmationScreen: MonoBehaviour
	{
		[SerializeField] private CanvasGroup confGrid;
		[SerializeField] private CanvasGroup noticeGrid;
		[SerializeField] private CanvasGroup errorOverlay;

		public static ConfirmationScreen Instance;
		private CanvasGroup _cg;
		private Transform _transform;
		private TMPro.TMP_Text _txt;
		public System.Action OnConfirm;
		public System.Action OnDecline;
		[SerializeField] private List<Image> indicators = new ();
		private Animator[] _anim;

		private void Awake()
		{
			Init();
		}

		private void Init()
		{
			// Components are looked up once, by the first instance to run Init; later calls reuse
			// them.
			if (Instance == null)
			{
				Instance = this;
				_cg = GetComponent<CanvasGroup>();
				_transform = transform;
				_txt = _transform.FindComponentChild<TMPro.TMP_Text>("MessageText");
				_anim = GetComponents<Animator>();
			}
			_cg.Enable();
			_transform.SetAsLastSibling();
			// Hiding the overlay here means an error shown earlier does not carry over into the
			// next confirmation or notice.
			errorOverlay.Enable(false);
		}

		public void Enable(string message, System.Action onConfirm, System.Action onDecline = null )
		{
			Init();
			Debug.Log($"{this} enabled");
			_txt.text = message;
			OnConfirm = onConfirm;
			OnDecline = onDecline;
			noticeGrid.Enable(false);
			confGrid.Enable();
			indicators.ForEach(i =>
			{
				i.color = ClrUtil.A(ClrUtil.Ochre, 0.8f);
			});
			_anim.ToList().ForEach(v => v.SetFloat("Speed", 0.8f));
		}

		public void EnableNotice(string message)
		{
			Debug.Log($"Enable Notice {this}");
			Init();
			_txt.text = message;
			noticeGrid.Enable();
			confGrid.Enable(false);
			OnConfirm = OnDecline = null;
			indicators.ForEach(i =>  i.color = ClrUtil.A(Color.white, 0.8f));
			_anim.ToList().ForEach(v => v.SetFloat("Speed", 1f));
		}

		public void EnableError(string message)
		{
			Debug.Log($"Enable Error {this}");
			Init();
			_txt.text = message;
			noticeGrid.Enable();
			confGrid.Enable(false);
			errorOverlay.Enable();
			OnConfirm = OnDecline = null;
			indicators.ForEach(i =>  i.color = ClrUtil.A(ClrUtil.GrapeFruit, 0.8f));
			_anim.ToList().ForEach(v => v.SetFloat("Speed", 1.5f));
		}

		/// <summary>
		/// The window closes before the callback runs, so a callback that opens a new message keeps
		/// it shown.
		/// </summary>
		public void YesAction()
		{
			Close();
			OnConfirm?.Invoke();
		}

		public void NoAction()
		{
			Close();
			OnDecline?.Invoke();
		}

		private void Close()
		{
			// Only the group is hidden; the stored callbacks stay set until the next Enable call
			// replaces them.
			_cg.Enable(false);
		}
	}
}
