/*
 * Base for map pin nodes. Awake caches the rect, the first Button found in the hierarchy, the
 * "InfoText" label and the "Icon" image, then calls the subclass's Init. SetNodeData binds a node
 * to a world object. It runs the subclass's SetNode first, then attaches the click action, then
 * sets the info text. GetInfoText may rely on state that SetNode sets up.
 */
using logic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using world.land.environment;
using Utilities;

namespace ui.trackers.nodes {
    [RequireComponent(typeof(Button))]
    public abstract class PinPointNodeBase : MonoBehaviour {
        protected RectTransform rtf;
        protected Button btn;
        protected TMP_Text infoText;
        protected Image mainIcon;
        
        protected abstract void Init();
        protected abstract string GetInfoText(InterObject interObject, VirtualBackpackBase playerBackpack);
        protected abstract void SetNode(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack);

        private void Awake() {
            rtf = GetComponent<RectTransform>();
            // GetComponentInChildren also checks this object first, which carries the required
            // Button.
            btn = GetComponentInChildren<Button>();
            infoText = rtf.FindComponentChild<TMP_Text>("InfoText");
            mainIcon = rtf.FindComponentChild<Image>("Icon");
            Init();
        }

        protected void SetAction(UnityAction action) {
            // Adds to the listeners already there, so each SetNodeData call leaves earlier click
            // actions in place.
            btn.onClick.AddListener(action);
        }

        public void SetNodeData(InterObject interObject, UnityAction onClick, VirtualBackpackBase playerBackpack) {
            SetNode(interObject, onClick, playerBackpack);
            SetAction(onClick);
            // Runs after SetNode so subclasses can use the state it set. The label is optional.
            if(infoText != null) infoText.text = GetInfoText(interObject, playerBackpack);
        }
    }
}
