/*
 * Construction marker. SetNode resets progress and fill and subscribes the fill to the blueprint's
 * progress-change events, using the blueprint's sprite as the icon. Progress updates pass only for
 * objects whose RuntimeKey matches the stored one. On destroy, the subscription is undone and the
 * header items are turned off.
 */
using general.managers.prefabs;
using world.building.scene;
using world.land.environment;
using UnityEngine.UI;
using logic;
using UnityEngine;
using UnityEngine.Events;

namespace ui.trackers.nodes {
    public class ConstructionPinPointNode : FillProgPinPointBase {
        
        private ConstructionEvents _events;
        private InterObject _interObject;

        protected override void Init() {
        }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) {
            return "BUILD";
        }

        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
            // Stored before the progress reset, whose UpdateProgressPass reads it.
            _interObject = interObject;
            OnProgUpd(0, interObject);
            OnFillUpd(0f);
            // Any object that is not a BuildingBlueprint makes this cast throw.
            var bp = (BuildingBlueprint) interObject;
            _events = bp.events;
            _events.OnProgressChangeSub(OnFillUpd, true);
            
            mainIcon.sprite = bp.BuildingSprite();
        }

        void OnDestroy() {
            // The null check covers a node destroyed before SetNode ran.
            _events?.OnProgressChangeSub(OnFillUpd, false);
            core.ui.GameCanvasScript.instance.TurnOffHeaderItems();
        }

        protected override bool UpdateProgressPass(InterObject resourceNodeBase) =>
                _interObject.RuntimeKey == resourceNodeBase.RuntimeKey;
    }
}
