/*
 * Marker whose caption and icon are set directly by the caller rather than derived from the
 * object. SetNode does nothing here, and the info text returns the stored caption.
 */
using logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.data;
using world.land.environment;

namespace ui.trackers.nodes {
    public class CustomizablePinPointNode : PinPointNodeBase {

        private string _caption;
        protected override void Init() {
        }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) {
            return GetCaption();
        }

        private string GetCaption() {
            return _caption;
        }

        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
        }

        public void SetCaption(string toggleName) {
            _caption = toggleName;
            // The label updates immediately, as well as being returned later through GetInfoText.
            infoText.text = _caption;
        }

        public void SetIcon(Sprite icon) {
            mainIcon.sprite = icon;
        }
    }
}
