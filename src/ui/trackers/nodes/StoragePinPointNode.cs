/*
 * Pin for a storage object. It labels itself with the object's name and fills its ring from the
 * object's first storage backpack. SetNode subscribes to that backpack's fill changes and applies
 * the current fill at once. OnDestroy unsubscribes and switches off the canvas header items.
 */
using System.Linq;
using core.ui;
using logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.land.environment;

namespace ui.trackers.nodes {
    public class StoragePinPointNode : FillerPinPointNodeBase {
        
        private Image[] _chestParts;
        private Button _btn;

        private VirtualBackpackBase _storageBackpack;
        private VirtualBackpackBase _playerBackpack;
        
        protected override void Init() {
            // Looks up exactly three images, named "Chest_Pt_0" to "Chest_Pt_2".
            _chestParts = Enumerable.Range(0, 3).Select(i => rtf.FindComponentChild<Image>($"Chest_Pt_{i}")).ToArray();
            
            _btn = GetComponentInChildren<Button>();
        }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) =>
            interObject.GetObjName();


        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
            // Only the first storage backpack of the object is tracked.
            _storageBackpack = interObject.GetBackpackStorages()[0];
            UnityEngine.Debug.Log("Storage Pin Point Storage Backpack: " + _storageBackpack.IsNull());
            _playerBackpack = playerBackpack;
            _storageBackpack.events.OnFillSub(OnFillUpd);
            // Sets the ring to the current fill without waiting for a change event.
            OnFillUpd(_storageBackpack.CurrentFill());
            
        }

        private void OnDestroy() {
            _storageBackpack.events.OnFillSub(OnFillUpd, false);
            UnityEngine.Debug.Log("Storage Object Destroyed");
            // Destroying this pin also switches off the header items on the game canvas.
            GameCanvasScript.instance.TurnOffHeaderItems();
        }
    }
}
