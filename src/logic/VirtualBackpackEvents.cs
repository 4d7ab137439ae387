/*
 * Sends backpack changes to subscribers: each UpdateContent recomputes the total, caches it along
 * with the fill ratio, and raises the amount, fill and item-map events, plus per-item value and
 * total-delta events when a non-negative item count is given. Subscription methods add or remove
 * handlers; the amount and fill ones first replay the cached value. Mining progress is passed on
 * separately through MineProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using world.data;
using world.land.environment;

namespace logic
{
	public class VirtualBackpackEvents
	{
		private readonly int _maxCapacity;
		private int _oldSum;

		private event Action<float, ResourceNodeBase> OnProgSet;

		private event Action<int> OnAmountUpdate;
		private event Action<float> OnFillUpdate;
		private event Action<Dictionary<ResMatType, int>> OnItemsUpdate;
		/// <summary>
		/// Both tuple events start out with a logging handler, so they are never null and are
		/// invoked without a null check.
		/// </summary>
		private event Action<(ResMatType, int)> OnValueChange = v =>
		{
			Debug.Log($"BackPack OnValueChange: {v}");
		};

		private event Action<(ResMatType, int)> OnDeltaChange = v =>
		{
			Debug.Log($"BackPack OnDeltaChange: {v}");
		};

		private float _currentFill;
		private int _currentAmt;

		public VirtualBackpackEvents(int maxCapacity)
		{
			_maxCapacity = maxCapacity;
		}

		public void UpdateContent(Dictionary<ResMatType, int> resItems, ResMatType item = ResMatType.BasicMineral,
			int currItemAmt = -1)
		{
			int sum = resItems.Values.Sum();
			OnAmountUpdate?.Invoke(sum);
			_currentAmt = sum;

			OnFillUpdate?.Invoke(CurrentFill(sum));
			_currentFill = CurrentFill(sum);

			OnItemsUpdate?.Invoke(resItems);

			if (currItemAmt >= 0)
			{
				OnValueChange((item, currItemAmt));
				// The delta is for the whole backpack, not the item: with a previous total of 5,
				// adding 3 gives (item, 3), and _oldSum then becomes 8.
				OnDeltaChange((item, sum - _oldSum));
			}

			_oldSum = sum;
		}

		private float CurrentFill(int sum) => (float) sum / _maxCapacity;

		public void MineProgress(float prog, ResourceNodeBase nodeBase) => OnProgSet?.Invoke(prog, nodeBase);

		public void OnValueSub(Action<(ResMatType, int)> handler, bool sub = true)
		{
			if (sub)
				OnValueChange += handler;
			else
				OnValueChange -= handler;
		}

		public void OnFillSub(Action<float> handler, bool sub = true)
		{
			// The handler gets the cached fill right away, even when sub is false; before any
			// UpdateContent that value is 0.
			handler?.Invoke(_currentFill);

			if (sub)
				OnFillUpdate += handler;
			else
				OnFillUpdate -= handler;
		}

		public void OnDeltaSub(Action<(ResMatType, int)> handler, bool sub = true)
		{
			if (sub)
				OnDeltaChange += handler;
			else
				OnDeltaChange -= handler;
		}

		public void OnProgSub(Action<float, ResourceNodeBase> onProgUpd, bool sub = true)
		{
			if (sub)
				OnProgSet += onProgUpd;
			else
				OnProgSet -= onProgUpd;
		}

		public void OnItemsUpdateSub(Action<Dictionary<ResMatType, int>> handler, bool sub = true)
		{
			if (sub)
				OnItemsUpdate += handler;
			else
				OnItemsUpdate -= handler;
		}

		public void OnAmountSub(Action<int> handler, bool sub = true)
		{
			handler?.Invoke(_currentAmt);

			if (sub)
				OnAmountUpdate += handler;
			else
				OnAmountUpdate -= handler;
		}
	}
}
