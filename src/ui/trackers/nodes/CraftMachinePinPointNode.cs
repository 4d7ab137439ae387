/*
 * Crafting-machine marker. SetNode clears progress, fills the bar, takes the icon from a
 * type-to-sprite table, and forwards the machine's crafting progress to OnProgUpd. Updates with a
 * null node, or with a node whose key matches, pass the progress filter.
 */
using System.Linq;
using general.managers.prefabs;
using logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.tools;
using world.land.environment;
using world.land.environment.craft;
using world.land.environment.enums;

namespace ui.trackers.nodes {
    public class CraftMachinePinPointNode : FillProgPinPointBase {

        private CraftMachineEvents _events;
        [SerializeField] Pair<InterObjectType, Sprite>[] typeSprites;
        private string _interObjectKey;

        protected override void Init() {
        }

        protected override string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack) {
            return interObject.GetObjName();
        }

        protected override void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
            // This passes before _interObjectKey is set, because a null node is always accepted.
            OnProgUpd(0, null);
            OnFillUpd(1);
            _events = ((CraftingMachine) interObject).events;
            _events.OnProgressChangeSub(CraftProgInvoke, true);
            mainIcon.sprite = GetSprite(interObject.GetInterType());
            _interObjectKey = interObject.RuntimeKey;
        }

        Sprite GetSprite(InterObjectType interType) {
            // The first pair matching the type wins. With no match, the current icon is kept.
            var sprites = typeSprites.Where(v => v.a == interType).ToArray();
            
            if (sprites.Length == 0) return mainIcon.sprite;
            
            return sprites[0].b;
        }

        private void CraftProgInvoke((int item1, float item2) obj) {
            // Only the float half of the event is used. Passing null makes it pass
            // UpdateProgressPass.
            OnProgUpd(obj.item2,null);
        }

        void OnDestroy() {
            _events.OnProgressChangeSub(CraftProgInvoke, false);
            core.ui.GameCanvasScript.instance.TurnOffHeaderItems();
        }

        protected override bool UpdateProgressPass(InterObject resourceNodeBase) =>
            resourceNodeBase == null || resourceNodeBase.MatchKey(_interObjectKey);
    }   
}
