/*
 * Plays one of three looping Geiger clips on the attached AudioSource for an intensity level, or
 * stops playback at level zero. Awake must run before Intensity so that _aud is cached.
 */
using UnityEngine;

namespace Crust
{
    [RequireComponent(typeof(AudioSource))]
    public class GeigerSoundPlayer : MonoBehaviour
    {
        [SerializeField] private AudioClip _geigerLow;
        [SerializeField] private AudioClip _geigerMed;
        [SerializeField] private AudioClip _geigerHigh;
        
        private AudioSource _aud;

        

        /// <summary>
        /// Levels 1 to 3 pick the low, medium and high clips. Any value outside 0 to 3 matches no
        /// case and leaves playback unchanged. Calling Play again restarts the clip from its
        /// beginning.
        /// </summary>
        public void Intensity(int i)
        {
            switch (i)
            {
                case (0):
                    _aud.Stop();
                    break;
                case (1):
                    _aud.clip = _geigerLow;
                    _aud.Play();
                    break;
                case (2):
                    _aud.clip = _geigerMed;
                    _aud.Play();
                    break;
                case (3):
                    _aud.clip = _geigerHigh;
                    _aud.Play();
                    break;
            }
        }

        private void Awake()
        {
            _aud = GetComponent<AudioSource>();
            _aud.loop = true;
            _aud.Stop();
        }
    }
}
