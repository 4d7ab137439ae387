/*
 * Screen marker that follows an interactable object. SetObject stores the object and tracks its
 * transform. A text component on this object is looked up after AddChild runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.props;

namespace ui.trackers {
    public class InteractablePinPoint : UiTransformTracker {

        private InteractableObject _targetObj;
        private TMP_Text _debugTxt;
        
        protected override void ClassInit() {
        }

        protected override void PostAddChildRoutine() {
            _debugTxt = GetComponent<TMP_Text>();
        }

        public void SetObject(InteractableObject interObj) {
            _targetObj = interObj;
            SetTarget(interObj.transform);
        }
        
    }
}
