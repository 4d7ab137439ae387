/*
 * Slide-in panel for the player's virtual backpack. SetBackPack subscribes to the backpack's value
 * changes and restores saved contents; each change creates, updates or removes the element for
 * that material and saves the whole backpack to SaveSystem. OpenTransactions records the trading
 * partner and slides the panel in or out. Clicking an element opens the AmountSelector to give to
 * the receiver or, with none, to drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using general.managers.prefabs;
using general.managers.saves;
using logic;
using TMPro;
using ui.inventory;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.data;
using Object = UnityEngine.Object;

namespace ui.gameInterface.inventory
{
	public class PlayerBackpack : MonoBehaviour
	{
		public event Action<bool> OnShown;

		private RectTransform _rtf;

		private Dictionary<ResMatType, ResourceItemElement> _resElByType = new();

		private VirtualBackpackBase _vbp;
		private VirtualBackpackBase _receiverVbp;
		private VirtualBackpackBase _emitterVbp;

		private Transform _grid;
		private IEnumerator _appearC;
		private bool _shown;
		private bool _inAni;
		private bool _transactionChanged;
		private AmountSelector _amtSel;
		[SerializeField] private Color dbgCol;
		public bool transactionOpen => _transactionOpen;
		private bool _transactionOpen;
		private CanvasGroup _cgMain;

		private void Awake()
		{
			_rtf = GetComponent<RectTransform>();
			_cgMain = GetComponent<CanvasGroup>();
			_grid = _rtf.FindTransform("Grid");
			_grid.Clear();
			_amtSel = new(_rtf.FindTransform("Amount Selector"));
			Debug.Log("Amount Selector: " + _amtSel.IsNull());
			_cgMain.Enable(false);
		}



		public void SetBackPack(VirtualBackpackBase vbp)
		{
			_vbp = vbp;
			_vbp.events.OnValueSub(UpdateItemsAmount);
			// -410 is the position the slide in Appear_C starts from when showing and ends at when
			// hiding; the shown position is 75.
			_rtf.anchoredPosition = Vector2.up * -410;
			RestoreBackPack();
		}

		public void Appear(bool b)
		{
			// Calls during a slide are dropped; OpenTransactions instead defers them through
			// _transactionChanged.
			if (_inAni) return;
			StartCoroutine(_appearC = Appear_C(b));
		}

		private IEnumerator Appear_C(bool b = true)
		{
			// _shown is only updated once a slide ends, so asking for the current state does
			// nothing.
			if (_shown == b) yield break;
			OnShown?.Invoke(b);
			_cgMain.Enable(b);
			_inAni = true;
			var t = 0.0f;
			var speed = 0.05f;
			if(!b)Debug.Log("Player Backpack Hide");

			// Hiding ends any open transaction and clears the selector's backpack references
			// before the slide starts.
			if (!b)
			{
				_amtSel.CleanUp();
				_transactionOpen = false;
				_receiverVbp = _emitterVbp = null;
			}
			while (t < 1)
			{
				t = Mathf.Clamp01(t + Util.SineMove(speed, speed * 5, t));
				_rtf.anchoredPosition = Vector2.up * Mathf.Lerp(-410, 75, b ? t : 1 - t);
				yield return null;
			}

			_inAni = false;
			_shown = b;
			// A transaction opened or closed during the slide is followed once the slide is over.
			if (_transactionChanged) { _transactionChanged = false; StartCoroutine(_appearC = Appear_C(_transactionOpen)); }
		}

		private void UpdateItemsAmount((ResMatType mat, int am) obj)
		{
			var objMatType = obj.mat;
			var el = _resElByType.GetOrNull(objMatType);
			Debug.Log($"Try to add resource item {obj} to Player's Backpack, already has element: {el}, obj MatType: {objMatType}");
			// An element is made on first sight of a material, even for a zero amount, and is
			// destroyed again below when the amount is not positive.
			if (!el)
			{
				el = _resElByType[objMatType] = Object.Instantiate(PrefabManager.I.resourceUiItem, _grid.position, _grid.rotation, _grid);
				el.SetElement(obj, ItemElementClickWrapper);
			}

			if (obj.am > 0)
			{
				el.SetAmount(obj.am);
			}
			else
			{
				_resElByType.Remove(objMatType);
				Destroy(el.gameObject);
			}
			SaveBackPackContent();


			// Captures the material so each element's click reports its own type.
			void ItemElementClickWrapper()
			{ ItemElementClickHandler(objMatType); }
		}

		private void ItemElementClickHandler(ResMatType objMatType)
		{
			Debug.Log("Item " + objMatType.Col(ClrUtil.Purple) + " click!");

			// The carried count bounds the selector; with no receiver the action is Throw,
			// otherwise Give.
			_amtSel.SetUp(objMatType, _vbp.resItems[objMatType], _receiverVbp == null ? TransferActionType.Throw : GetActionType(), _vbp, _receiverVbp);
		}

		private TransferActionType GetActionType()
		{
			return TransferActionType.Give;
		}

		private void OnDestroy()
		{
			if (_appearC != null) StopCoroutine(_appearC);
			_vbp?.events.OnValueSub(UpdateItemsAmount, false);
		}

		[ContextMenu("Print Color")]
		public void PrintColor()
		{
			// Adds an f suffix to each component so the logged color reads like C# float literals,
			// e.g. RGBA(1.000, 0.500, 0.000, 1.000) becomes RGBA(1.000f, 0.500f, 0.000f, 1.000f).
			Debug.Log($"{dbgCol.ToString().Replace(",", "f,").Replace(")", "f)")}");
		}

		public void OpenTransactions(VirtualBackpackBase receiverVbp, VirtualBackpackBase emitterVbp, bool open)
		{
			Debug.Log(
				$"Transaction {(open ? "Open" : "Closed")}, receiver: {(receiverVbp?.Tag ?? "NULL")}, emitter: {(emitterVbp?.Tag ?? "NULL")}"
			);
			_transactionOpen = open;
			if (_transactionOpen)
			{
				_receiverVbp = receiverVbp;
				_emitterVbp = emitterVbp;
				// Both partners get the player's backpack as their receiver.
				_receiverVbp?.SetReceiver(_vbp);
				_emitterVbp?.SetReceiver(_vbp);
			}
			else
			{
				_receiverVbp = null;
				_emitterVbp = null;
			}

			if (_inAni) { _transactionChanged = true; return; }
			// The check skips starting a coroutine on a component Unity has already destroyed.
			if (this) StartCoroutine(_appearC = Appear_C(_transactionOpen));
		}

		private void SaveBackPackContent()
		{
			var content = new VirtualBackpackContent(_vbp);
			Debug.Log("Player Backpack Content:\n" + content.resAmounts.Print("\n"));
			SaveSystem.playerBackpackContent = content.ToJson();
		}

		private void RestoreBackPack()
		{
			var content = SaveSystem.playerBackpackContent;
			if(content.IsNullOrEmpty())return;
			_vbp.ParseContent(content);
			foreach (var kvp in _vbp.resItems)
			{
				Debug.Log($"KVP mat res {kvp.Key}:{kvp.Value}");
				// Only positive counts get an element; each call also saves, so restoring writes
				// the contents back.
				if(kvp.Value <= 0)continue;
				UpdateItemsAmount((kvp.Key, kvp.Value));
			}
		}
	}
}
