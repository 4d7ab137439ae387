/*
 * Panel that shows item cells only, with no animation or amount readout.
 */
using logic;
using ui.inventory.ani;
using UnityEngine.UI;

namespace ui.inventory {
    public class VisualBackpack : VisualBackpackLiteBase {
        protected override void Init() {
        }

        protected override void OnUpdateAmountInit() {}
    }
}
