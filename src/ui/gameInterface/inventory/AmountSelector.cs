/*
 * Dialog for choosing how many units of one material to move out of a backpack. SetUp fixes the
 * material, the two backpacks and the maximum, fills the slider and a single preview element, and
 * shows the dialog; the slider and the text input keep each other and the preview in step. Confirm
 * either moves the amount into the receiver or, with no receiver, drops it after an optional
 * warning. Close and CleanUp hide the dialog.
 */
using System;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Utilities;
using world.data;
using slider = UnityEngine.UI.Slider;

namespace ui.gameInterface.inventory
{
	public class AmountSelector
	{
		private Transform _tf;
		private CanvasGroup _cg;
		private readonly slider _slider;
		private readonly Button _noBtn;
		private readonly Button _yesBtn;
		private Action<int> _onAmtChange;
		private int _amount;
		private int _maxAmount;
		private readonly TMP_InputField _input;
		private readonly Transform _grid;
		private TransferActionType _transferType;
		private ResMatType _matType;
		private VirtualBackpackBase _emitterBp;
		private VirtualBackpackBase _receiverBp;
		private readonly TMP_Text _actionText;
		/// <summary>
		/// Set to the most recently constructed selector.
		/// </summary>
		public static AmountSelector instance;
		private readonly LocalizeStringEvent _actionTextEvent;
		private Action<ResMatType, int> _handler = (_, _) => { };

		public AmountSelector(Transform tf)
		{
			instance = this;
			_tf = tf;
			_cg = _tf.GetComponent<CanvasGroup>();
			_cg.Enable(false);
			_actionText = _tf.FindComponentChild<TMP_Text>("ActionText");
			_actionTextEvent = _tf.FindComponentChild<LocalizeStringEvent>("ActionText");
			_slider = _tf.GetComponentInChildren<slider>();
			// Keeps the slider from going below one unit.
			_slider.minValue = 1;
			_input = _tf.FindComponentChild<TMP_InputField>("TmpInput");
			_grid = _tf.FindTransform("SingleGrid");
			_noBtn = _tf.FindComponentChild<Button>("NoBtn");
			_yesBtn = _tf.FindComponentChild<Button>("YesBtn");
			_yesBtn.onClick.AddListener(Confirm);
			_noBtn.onClick?.AddListener(Close);
			_slider.onValueChanged.AddListener(v =>
			{
				_amount = (int)v;
				// Writing without notify keeps the input's own events from feeding back into the
				// slider.
				_input.SetTextWithoutNotify(_amount.ToString());
				_onAmtChange?.Invoke(_amount);
			});
			_input.onEndEdit.AddListener(InputValueChange);
			_grid.Clear();
		}
		

		private void InputValueChange(string v)
		{
			Debug.Log("Input value change, string v: " + _input.text);
			// Reads the field text rather than the argument; text that is not a whole number is
			// ignored and the amount stays as it was. A parsed value is clamped to 1.._maxAmount,
			// e.g. 80 with a maximum of 30 becomes 30.
			if (int.TryParse(_input.text, out var r))
			{
				Debug.Log($"Input value change, parced: {r}");
				_amount = Mathf.Clamp(r, 1, _maxAmount);
				_slider.SetValueWithoutNotify(_amount);
				_onAmtChange?.Invoke(_amount);
			}
			
		}

		private void Close()
		{
			_handler = null;
			_cg.Enable(false);
			_onAmtChange = null;
			_grid.Clear();
		}

		private void Confirm()
		{
			Debug.Log($"Try to {_transferType} {_amount} {_matType}");

			// No receiver means a drop: unless the DropItemOnGround key is stored in
			// SaveSystem.warningToggles, ThrowItems is passed to Notice.Warning with that key, and
			// otherwise it runs at once.
			if (_receiverBp == null)
			{
				const string actionKey = nameof(SaveSystem.WarningToggleAction.DropItemOnGround);
				if (!SaveSystem.warningToggles.Contains(actionKey))
				{
					Notice.Warning(nameof(LocalizationKey.t_drop), ThrowItems, toggleKey: actionKey);
				}
				else
				{
					ThrowItems();
				}
			}
			else
			{
				Debug.Log($"[Transfer Item] receiver: {_receiverBp}, mat Type: {_matType}, amount: {_amount}");
				// The amount is taken from the emitter first and then added to the receiver.
				_emitterBp.RemoveItem(_matType, _amount);
				_receiverBp?.AddItem(_matType, _amount);
				Debug.Log($"[Transfer Item] Transfer of {_amount} of {_matType} complete. Current contents:\n" +
					$"Contents {_emitterBp.Tag}: {_emitterBp.resItems.Print("\n")}" +
					$"\n\nContents {_receiverBp.Tag}: {_receiverBp.resItems.Print("\n")}");
				Close();
			}
		}

		private void ThrowItems()
		{
			_emitterBp.RemoveItem(_matType, _amount);
			Close();
		}

		/// <summary>
		/// The maximum is the lesser of the carried count and the receiver's free space, e.g. 50
		/// carried and 30 free gives 30. When that maximum is 0 the dialog closes, so it shows and
		/// confirms nothing of an earlier choice.
		/// </summary>
		public void SetUp(ResMatType matType, int matCount, TransferActionType tfActType, VirtualBackpackBase emitter,
			VirtualBackpackBase receiver)
		{
			_matType = matType;
			_transferType = tfActType;
			_emitterBp = emitter;
			_receiverBp = receiver;
			_maxAmount = matCount;
			if (_receiverBp != null)
			{
				Debug.Log("Receiver [" + receiver.IsNull() + "]");
				Debug.Log($"Receiver [{receiver.Tag}] free space: {_receiverBp.GetFreeSpace(matType)}");
				_maxAmount = Mathf.Min(_maxAmount, _receiverBp.GetFreeSpace(matType));
			}

			Debug.Log($"Transfer Max Amount: {_maxAmount}");
			if (_maxAmount == 0) { Close(); return; }

			// Setting the value to the maximum starts the slider at the full amount.
			_slider.maxValue = _maxAmount;
			_slider.value = _maxAmount;
			_cg.Enable();
			
			//Create Grid Element
			_grid.Clear();
			var element = UnityEngine.Object.Instantiate(PrefabManager.I.resourceUiItem,
				_grid.position, _grid.rotation, _grid);
			// The preview element starts at the maximum, matching the slider, and afterwards
			// tracks every amount change through _onAmtChange.
			element.SetElement((matType, _maxAmount), () => { });
			_onAmtChange = v => { element.SetAmount(v); };
			SetActionText(tfActType);
		}

		private void SetActionText(TransferActionType tfActType)
		{
			switch (tfActType)
			{
				case TransferActionType.Give:
					_actionTextEvent.SetEntry(nameof(LocalizationKey.backpack_give));
					// Each action has its own localized text entry and color; any other type
					// throws ArgumentOutOfRangeException.
					_actionText.color = new Color(1f, 0.706f, 0.043f);
					break;
				case TransferActionType.Take:
					_actionTextEvent.SetEntry(nameof(LocalizationKey.backpack_take));
					_actionText.color = new Color(0.129f, 0.773f, 0.212f);
					break;
				case TransferActionType.Throw:
					_actionTextEvent.SetEntry(nameof(LocalizationKey.backpack_drop));
					_actionText.color = new Color(1f, 0.161f, 0f);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(tfActType), tfActType, null);
			}
		}

		/// <summary>
		/// Drops the backpack references and hides the dialog, leaving the grid and callbacks as
		/// they are.
		/// </summary>
		public void CleanUp()
		{
			_receiverBp = null;
			_emitterBp = null;
			_cg.Enable(false);
		}
	}
}
