/*
 * Storage panel that animates the child "Storg_Ui_Bg" and destroys its own game object once a hide
 * finishes.
 */
using logic;
using ui.inventory.ani;
using UnityEngine;
using Utilities;

namespace ui.inventory {
    public class StorageBackPack : VisualBackpackBaseEditable {
        protected override void Init() {
            OnDoneShowing += DestroyThis;
        }

        private void DestroyThis(bool b) {
            Debug.Log("On Done Showing Trigger");
            // A hide reports false here. A finished show passes true and keeps the panel.
            if (!b) Destroy(gameObject);
        }

        protected override string AniRoot() => "Storg_Ui_Bg";


        protected override void ChangeName() {
            
        }

        protected override void ChangeColor() {
            
        }

        protected override void OnDestroyBackPackUi() {
            
        }
        
    }
}
