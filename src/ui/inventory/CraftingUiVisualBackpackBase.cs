/*
 * Backpack panel with every hook left empty. It has no appear, hide or toggle motion and no
 * animation root, and a rename or recolour request only logs an error.
 */
using Utilities;

namespace ui.inventory {
    public class CraftingUiVisualBackpackBase : VisualBackpackBase {
        protected override void Init() { }
        protected override string AniRoot() => "";

        protected override void ChangeName() {
            UnityEngine.Debug.LogError("Tried to change name of pre-defined storage");
        }

        protected override void ChangeColor() {
            UnityEngine.Debug.LogError("Tried to change color of pre-defined storage");
        }

        protected override void OnDestroyBackPackUi() { }

        protected override void VbpAppear() { }
        protected override void VbpHide() { }

        protected override void VbpToggle() { }
    }
}
