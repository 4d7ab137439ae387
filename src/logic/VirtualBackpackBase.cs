/*
 * Keeps counts of resource materials in a capacity-bounded backpack and reports each change
 * through a VirtualBackpackEvents instance sized to the same capacity. AddItem, RemoveItem,
 * ParseContent and Clear change resItems and then call events.UpdateContent, so listeners get the
 * total, fill ratio and item map after every step. Saving goes through SaveSystem: when a type is
 * emptied and, after SubToSave, on every amount update; VirtualBackpackContent is the serializable
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using general.managers;
using general.managers.saves;
using UnityEngine;
using Utilities;
using Utilities.tools;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace logic
{
	public abstract class VirtualBackpackBase
	{
		protected readonly int maxCapacity;
		public readonly VirtualBackpackEvents events;
		protected float acquisitionDelay;

		protected VirtualBackpackBase _receiverVbp;
		protected VirtualBackpackBase _emitterVbp;
		public Dictionary<world.data.ResMatType, int> resItems { get; private set; }
		public int MaxCapacity => maxCapacity;

		protected string _tag;
		public string Tag => _tag;
		public VirtualBackpackBase receiverVbp => _receiverVbp;
		public VirtualBackpackBase emitterVbp => _emitterVbp;
		protected float _proficiency = 1;

		/// <summary>
		/// The instance registers with BackpackStorageManager unless saveData is false or the tag
		/// is exactly "Player's Backpack", and that happens before any derived constructor body
		/// runs.
		/// </summary>
		protected VirtualBackpackBase(int maxCapacity, float acquisitionDelay, string tag, bool saveData = true)
		{
			_tag = tag;
			resItems = new Dictionary<world.data.ResMatType, int>();
			this.maxCapacity = maxCapacity;
			this.acquisitionDelay = acquisitionDelay;
			events = new VirtualBackpackEvents(maxCapacity);

			if (tag != "Player's Backpack" && saveData)
				AddToManager();
		}

		private void AddToManager() => BackpackStorageManager.TryAddBackpack(this);
		public abstract int GetFreeSpace(world.data.ResMatType resMatType);

		/// <summary>
		/// True while the total over all types is below maxCapacity; AddItem itself never checks
		/// it.
		/// </summary>
		public bool CanAcquire() => resItems.Values.Sum() < maxCapacity;

		public float AcquisitionDelay() => acquisitionDelay;

		public void AddItem(world.data.ResMatType type, int amt = 1)
		{
			// The new per-type count is passed as currItemAmt, so value and delta events fire as
			// well.
			if (resItems.ContainsKey(type))
			{
				resItems[type] += amt;
			}
			else
			{
				resItems[type] = amt;
			}

			events.UpdateContent(resItems, type, resItems[type]);

			Debug.Log("[" + _tag + "] Backpack contents: " + resItems.Print("\n"));
		}

		public void RemoveItem(world.data.ResMatType type, int amt = 1)
		{
			if (!resItems.ContainsKey(type))
				return;

			resItems[type] -= amt;
			events.UpdateContent(resItems, type, resItems[type]);

			// The events above run before the key is dropped; a removal larger than the stored
			// count gives a negative currItemAmt there, so that call skips value and delta events.
			if (resItems[type] <= 0)
			{
				resItems.Remove(type);
				SaveSystem.SetVbpContent(this);
			}

			Debug.Log("[" + _tag + "] Backpack contents: " + resItems.Print("\n"));
		}


		public int CurrentAmount() => resItems.Values.Sum();
		public float CurrentFill() => (float) CurrentAmount() / maxCapacity;

		public void SetReceiver(VirtualBackpackBase vbp) => _receiverVbp = vbp;

		public void ParseContent(string contentJson)
		{
			var content = JsonUtility.FromJson<VirtualBackpackContent>(contentJson);
			ParseContent(content);
		}

		public abstract string GetName();
		public void ParseContent(VirtualBackpackContent vbpc)
		{
			Debug.Log("Parse backpack " + _tag.Col(System.Drawing.Color.Coral) + " content:\n"
			          + vbpc.resAmounts.Print("\n"));
			// A null or empty array keeps the current items instead of clearing them; listeners
			// are refreshed without an item, so only the sum, fill and map events fire.
			if (vbpc.resAmounts != null && vbpc.resAmounts.Length > 0)
			{
				resItems = vbpc.resAmounts.ToDictionary();
			}

			events.UpdateContent(resItems);
		}

		/// <summary>
		/// OnAmountSub calls the handler at once with the cached total, so this saves immediately
		/// and then after every update.
		/// </summary>
		public void SubToSave() => events.OnAmountSub(SaveMethod, true);

		private void SaveMethod(int obj) => SaveSystem.SetVbpContent(this);

		/// <summary>
		/// Clears and refreshes the listeners' totals, so the next item's delta counts from zero.
		/// </summary>
		public void Clear()
		{
			resItems.Clear();
			events.UpdateContent(resItems);
		}
	}

	[Serializable]
	public struct VirtualBackpackContent : IWrap
	{
		public string vbpTag;
		public Pair<world.data.ResMatType, int>[] resAmounts;

		public VirtualBackpackContent(VirtualBackpackBase vbp)
		{
			vbpTag = vbp.Tag;
			resAmounts = vbp.resItems
			                .Select(v => new Pair<world.data.ResMatType, int>(v.Key, v.Value))
			                .ToArray();
		}

		public string ToJson() => JsonUtility.ToJson(this);
		public object FromJson(string config) => JsonUtility.FromJson<VirtualBackpackContent>(config);
	}
}
