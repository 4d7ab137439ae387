using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// The engine sends no OnTriggerExit when the other collider is disabled or destroyed while
    /// inside a trigger. This component sits on that collider's object and sends the exit itself
    /// when it goes away, to every object that entered and has not left yet.
    /// </summary>
    public class ReliableOnTriggerExit : MonoBehaviour
    {
        private Collider _collider;
        private readonly Dictionary<GameObject, Action<Collider>> _waiting = new();

        public static void NotifyTriggerEnter(Collider other, GameObject caller, Action<Collider> onExit)
        {
            var watcher = other.GetComponent<ReliableOnTriggerExit>() ?? other.gameObject.AddComponent<ReliableOnTriggerExit>();
            watcher._collider = other;
            watcher._waiting[caller] = onExit;
        }

        public static void NotifyTriggerExit(Collider other, GameObject caller)
        {
            if (other == null) return;
            var watcher = other.GetComponent<ReliableOnTriggerExit>();
            if (watcher != null) watcher._waiting.Remove(caller);
        }

        private void Update()
        {
            if (_collider != null && !_collider.enabled) OnDisable();
        }

        private void OnDisable()
        {
            var waiting = new List<KeyValuePair<GameObject, Action<Collider>>>(_waiting);
            _waiting.Clear();
            foreach (var pair in waiting)
                if (pair.Key != null) pair.Value?.Invoke(_collider);
        }
    }
}
