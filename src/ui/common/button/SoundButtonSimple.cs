/*
 * Button that plays its own audio clips through an AudioSource on the same object. Init routes
 * that source to the "System" group of the main audio mixer, turns off play on awake, and adds
 * handlers that play the enter, exit or click clip.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace ui.common.button
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundButtonSimple : SmartUiElement
    {
        [SerializeField] private AudioClip onEnter;
        [SerializeField] private AudioClip onExit;
        [SerializeField] private AudioClip onClick;
        
        private AudioSource _audioSource;

        protected override void Init()
        {
            base.Init();

            _audioSource = GetComponent<AudioSource>();
            var groups = Resources.LoadAll<AudioMixerGroup>("Sounds/MainAudioMixer").ToList();
            // If no group is named "System", Find returns null and the source plays without a
            // mixer group.
            var systemGroup = groups.Find(v => v.name == "System");
            _audioSource.outputAudioMixerGroup = systemGroup;
            // The source makes no sound by itself; it plays only from the handlers below.
            _audioSource.playOnAwake = false;
            
            OnEnterHandler += v => 
            { 
                PlaySound(onEnter);
                Debug.Log("On Enter");
            };
            OnExitHandler += v => { PlaySound(onExit); };
            OnClickHandler += () => { PlaySound(onClick); };
        }

        /// <summary>
        /// Stopping first means a new sound cuts off the one playing, because all three share one
        /// source.
        /// </summary>
        private void PlaySound(AudioClip audioClip)
        {
            _audioSource.Stop();
            _audioSource.clip = audioClip;
            _audioSource.Play();
        }
    }
}
