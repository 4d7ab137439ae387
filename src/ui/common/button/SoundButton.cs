/*
 * Button that plays system sounds through SoundManager. After the base setup, it appends handlers
 * that play the serialized sound key for pointer enter, pointer exit and click.
 */
using System.Linq;
using sound;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace ui.common.button
{
    public class SoundButton : SmartUiElement
    {
        [SerializeField] private SysSoundKey onEnter;
        [SerializeField] private SysSoundKey onExit;
        [SerializeField] private SysSoundKey onClick;

        protected override void Init()
        {
            SoundManager.PlaySound(SysSoundKey.None);
            // The base Init must run first so the Button, Toggle or Slider is wired to
            // OnClickHandler.
            base.Init();

            var groups = Resources.LoadAll<AudioMixerGroup>("Sounds/MainAudioMixer").ToList();

            var systemGroup = groups.Find(v => v.name == "System");

            // Appended with +=, so any handlers already on the fields still run.
            OnEnterHandler += v => { SoundManager.PlaySound(onEnter); };
            OnExitHandler += v => { SoundManager.PlaySound(onExit); };
            OnClickHandler += () => { SoundManager.PlaySound(onClick); };
        }
    }
}
