/*
 * Pin node that shows the fixed text "Generic Node" and does nothing else when set up.
 */
using logic;
using UnityEngine.Events;
using world.land.environment;

namespace ui.trackers.nodes {
    public class GenericPinPointNode : PinPointNodeBase {
        protected override void Init() { }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) =>
            $"Generic Node";

        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) { }
    }
}
