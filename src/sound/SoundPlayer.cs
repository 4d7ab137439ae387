using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace sound
{
// Container for specific sound with all controll components
public class SoundPlayer : MonoBehaviour
{
    // Initialize Sound Player && Creating Sound Containers into it
    public void Init(SoundStorageData[] datas)
    {
        var mixers = Resources.LoadAll<UnityEngine.Audio.AudioMixerGroup>("Sounds/MainAudioMixer");

        var mixerGroups = mixers.ToList();

        // If there is no System group, the group is null and sources play without a mixer.
        var group = mixerGroups.Find(v => v.name == "System");
        _datas = datas;
        _go = gameObject;
    
        foreach (var data in _datas)
        {
            // Create and add to records AudioSource container  
            var source = _go.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = group;
    
            source.playOnAwake = false;
    
            // Initialize data
            source.clip = data.clip;
            source.volume = data.volume;
            source.pitch = data.pitch;
            source.loop = data.loop;
            sources.Add(source);
        }
    }

    // Store all audio sources
    private List<AudioSource> sources = new List<AudioSource>();
    
    // Local SoundData storage
    private SoundStorageData[] _datas;
    
    // Common local GameObject
    private GameObject _go;
    
    private void Awake()
    {
    }

    // Play specific audio clip
    public void PlaySound(int i)
    {
        // Take from local storage
        var source = sources[i];
        // Stop current audio clip - to be able to start sound again
        if (source.isPlaying && !_datas[i].interupt) return;
        
        // Stop before Play makes the clip start again from the beginning.
        source.Stop();
        source.Play();
    }
}
}
