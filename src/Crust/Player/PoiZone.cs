/*
 * Trigger sphere for a point of interest that registers with the Storyteller on Start and ignores
 * everything until Activate enables it. On the first player entry, it disables its key in the
 * Storyteller, shows an optional story message and turns itself off again.
 */
using UnityEngine;
using Utilities;

namespace Crust.Player
{
    [RequireComponent(typeof(SphereCollider))]
    public class PoiZone : MonoBehaviour
    {
        public string _poiKey;
        public string _onReachStory;
        [SerializeField] private bool _isActive;
        private Transform _tf;
        private SphereCollider _sphere;

        public Transform Tf => _tf;

        private void Awake()
        {
            _tf = transform;
            _sphere = GetComponent<SphereCollider>();
            _sphere.isTrigger = true;
            // The collider starts disabled, so no trigger fires before Activate, whatever the
            // serialized _isActive says.
            _sphere.enabled = false;
        }

        private void Start()
        {
            Storyteller.Instance.SubscribePoi(this);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!_isActive)
            {
                return;
            }
            if (!other.CompareTag("Player"))
            {
                return;
            }
            Storyteller.Instance.DisablePoi(_poiKey);
            if (!_onReachStory.IsNullOrEmpty())
            {
                Storyteller.Instance.DisplayMessage(_onReachStory);
            }

            _sphere.enabled = false;
            // Both the collider and the flag are cleared, so a zone fires once per activation.
            _isActive = false;
        }

        public void Activate()
        {
            _isActive = true;

            _sphere.enabled = true;
        }
    }
}
