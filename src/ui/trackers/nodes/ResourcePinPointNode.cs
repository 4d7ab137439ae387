/*
 * Pin for a resource node. The ring fill and the label track how much is left compared with the
 * start amount, and the gauge shows progress events from the backpack for this node. SetNode
 * subscribes to the node's mine events and the backpack's progress events and pushes the current
 * amount. OnDestroy removes both subscriptions.
 */
using general.managers;
using logic;
using UnityEngine;
using UnityEngine.Events;
using world.data;
using world.land.environment;

namespace ui.trackers.nodes {
    
    public class ResourcePinPointNode : FillProgPinPointBase {
        private ResourceNodeBase _resNode;
        private VirtualBackpackBase _backPack;

        protected override void Init() {
            // A null node passes UpdateProgressPass, so this resets the gauge to 0 before _resNode
            // exists.
            OnProgUpd(0f, null);
        }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) =>
            _resNode.CurrentAmount.ToString();

        protected override void SetNode(InterObject resNode, UnityAction unityAction, VirtualBackpackBase vbp) {
            // The cast throws if the object is not a ResourceNodeBase.
            _resNode = (ResourceNodeBase) resNode;
            _backPack = vbp;
		
            mainIcon.sprite = UiManager.ResIconSheet.GetIcon(_resNode.ResType());

            _resNode.OnMineSub(OnMineUpd);
            _backPack.events.OnProgSub(OnProgUpd);

            // Pushes the starting state at once rather than waiting for the first mine event.
            OnMineUpd(_resNode.CurrentAmount);
        }

        private void OnMineUpd(int currAmt) {
            // Example: 30 left of 120 gives 0.25, which OnFillUpd turns into a ring fill of
            // 0.59425.
            float fillAmt = (float) currAmt / _resNode.StartAmt;
            infoText.text = currAmt.ToString();

            OnFillUpd(fillAmt);
        }

        private void OnDestroy() {
            _resNode.OnMineSub(OnMineUpd, false);
            _backPack.events.OnProgSub(OnProgUpd, false);
        }

        protected override bool UpdateProgressPass(InterObject resourceNodeBase) {
            if(resourceNodeBase == null) return true;
            // Only progress events for the node with the same RuntimeKey reach the gauge.
            return _resNode.RuntimeKey == resourceNodeBase.RuntimeKey;
        }
    }
}
