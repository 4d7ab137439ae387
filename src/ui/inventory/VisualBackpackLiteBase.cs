/*
 * Builds and maintains the grid of ResourceItemElement cells, one per material, for a backpack
 * panel. In Awake the panel caches its rect and the "Grid" child and empties the grid, then calls
 * PreInit and Init in that order. SetupBackPack attaches a backpack: it subscribes to value
 * changes, runs the subclass's OnUpdateAmountInit, and replays every current item through
 * UpdateItemsAmount. Each cell is keyed by material in _resElByType. Clicking a cell opens the
 * amount selector to take that material out. OnDestroy unsubscribes, runs the subclass cleanup,
 * and then fires OnDestroyEvent once.
 */
using System.Linq;
using ui.gameInterface.inventory;
using ui.crafting;
using TMPro;
using general.managers.prefabs;
using logic;
using logic.crafting.data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.data;
using System;
using System.Collections.Generic;

namespace ui.inventory {
    public abstract class VisualBackpackLiteBase : MonoBehaviour, IOnDestroyEvent {
        protected RectTransform Rtf;
        private Transform _grid;
        protected VirtualBackpackBase vbp;

        /// <summary>
        /// One cell per material. UpdateItemsAmount keeps this map and the grid's children in step.
        /// </summary>
        private Dictionary<ResMatType, ResourceItemElement> _resElByType = new Dictionary<ResMatType, ResourceItemElement>();

        public event Action OnDestroyEvent;

        protected virtual void PreInit(RectTransform rtf) {}

        protected abstract void Init();

        private void Awake() {
            Rtf = GetComponent<RectTransform>();
            _grid = Rtf.FindTransform("Grid");
            // Emptied before PreInit so cells are created only for backpack contents.
            _grid.Clear();
            PreInit(Rtf);
            Init();
        }

        public void SetupBackPack(VirtualBackpackBase vBackPack) {
            vbp = vBackPack;
            
            vbp.events.OnValueSub(UpdateItemsAmount);
            
            OnUpdateAmountInit();

            foreach (var mBackpackResItem in vbp.resItems.Select(v => (v.Key, v.Value))) {
                UpdateItemsAmount(mBackpackResItem);
            }
        }

        protected void UpdateItemsAmount((ResMatType, int) obj) {
                var (objMatType, _) = obj;

                // The lookup goes through the GetOrNull extension, and the `!slot` test follows
                // Unity's object truthiness.
                ResourceItemElement slot = _resElByType.GetOrNull(objMatType);

                Debug.Log($"Try to add resource item {obj}, already has element: {slot}, obj MatType: {objMatType}, BackPack: {vbp.Tag}");
                // A new material gets a cell even when its amount is 0. Example: (Wood, 5) with no
                // cell creates one showing 5.
                if (!slot) {
                    slot = _resElByType[objMatType] = Instantiate(PrefabManager.I.resourceUiItem, _grid.position, _grid.rotation, _grid);
                    
                    slot.SetElement(obj, () => ItemElementClickHandler(objMatType));
                    return;
                }
        
                // Example: a Wood cell receiving (Wood, 8) shows 8. Receiving (Wood, 0) removes
                // the cell from the map and destroys it.
                if (obj.Item2 > 0)  { 
                    slot.SetAmount(obj.Item2);
                    return;
                }
                
                _resElByType.Remove(objMatType);
                Destroy(slot.gameObject);
        }

        private void ItemElementClickHandler(ResMatType objMatType) {
            Debug.Log($"Item {objMatType.Col(ClrUtil.Purple)} click!");
            // Passes the material's current amount from the backpack, so the selector opens with
            // the full stack as the limit.
            AmountSelector.instance.SetUp(objMatType, vbp.resItems[objMatType], TransferActionType.Take, vbp, vbp.receiverVbp);
        }

        private void OnDestroy() {
            if (vbp != null) vbp.events.OnValueSub(UpdateItemsAmount, false);
            // The event is cleared after one invocation so its subscribers are not held past
            // destruction.
            OnDestroyItem();
            
            OnDestroyEvent?.Invoke();
            OnDestroyEvent = null;
        }

        protected virtual void OnDestroyItem() {}

        protected abstract void OnUpdateAmountInit();
    }
}
