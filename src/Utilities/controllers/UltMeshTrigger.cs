/*
 * Relays Unity's mouse-down and mouse-drag callbacks for this object to two inspector-assigned
 * UnityEvents. Unity sends those callbacks only to objects with a collider, which is why a
 * collider is required.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Utilities.controllers {
    [RequireComponent( typeof(Collider))]
    public class UltMeshTrigger : MonoBehaviour {
        public UnityEvent OnDrag;
        public UnityEvent OnMousDown;

        void OnMouseDown() {
            OnMousDown?.Invoke();
        }

        void OnMouseDrag() {
            OnDrag?.Invoke();
        }
    }
}
