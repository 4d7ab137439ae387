/*
 * Customizable marker with a fill bar. SetNode clears the bar and subscribes this node to a timed
 * toggle object's progress, and each reported value is scaled into the bar.
 */
using logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using world.land.environment;

namespace ui.trackers.nodes {
    public class CustomizableProgressPinPointNode : CustomizablePinPointNode, IValueChange<float> {

        [SerializeField] Image _fill;
        private const float FILL_LIMIT = .7f;

        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
            _fill.fillAmount = 0;
            base.SetNode(interObject, onClick, playerBackpack);

            ((ToggleInterObjectTimed)interObject).SubProgress(this);
        }

        public void ChangeValue(float value1) {
            // The bar tops out at 70 percent. A value of 0.5 gives a fill of 0.35.
            _fill.fillAmount = FILL_LIMIT * value1;
        }
    }
}
