/*
 * Switches the player model between its indoor and suited looks by toggling renderers. Portable
 * rec objects show only while the suit is on and recs are enabled. The module starts in the suited
 * state.
 */
using UnityEngine;

namespace Crust.Player
{
    [System.Serializable]
    public class ClothModule
    {
        [SerializeField]
        private Renderer[] _insideMeshes;
        [SerializeField]
        private Renderer[] _outsideMeshes;
        [SerializeField]
        private GameObject[] _recPortables;
        [SerializeField]
        private bool _hasRecs;
        [SerializeField]
        private ParticleSystem _henshinParticles;

        private bool _dressState = true;

        public void SuitUp(bool b)
        {
            // Repeating the current state does nothing, so the particles play only on a real
            // change.
            if (_dressState == b)
                return;
            
            _henshinParticles.Play();
            foreach (var ins in _insideMeshes)
            {
                ins.enabled = !b;
            }

            foreach (var outs in _outsideMeshes)
            {
                outs.enabled = b;
            }

            foreach (var portable in _recPortables)
            {
                // Portables need both the suit and the recs; e.g. taking the suit off hides them
                // even while recs stay enabled.
                portable.SetActive(b && _hasRecs);
            }

            _dressState = b;
        }

        public void EnableRecs(bool b)
        {
            if (_hasRecs == b)
                return;

            _hasRecs = b;
            foreach (var portable in _recPortables)
            {
                // Uses the current suit state, so enabling recs while unsuited keeps portables
                // hidden until SuitUp(true).
                portable.SetActive(_dressState && _hasRecs);
            }
        }
    }
}
