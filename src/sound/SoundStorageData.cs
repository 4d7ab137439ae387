/*
 * Per-sound settings copied onto an AudioSource; interupt lets a sound that is still playing
 * restart when it is triggered again.
 */
using System;
using UnityEngine;

namespace sound
{
[Serializable]
public class SoundStorageData
{
    public string key;
    public AudioClip clip;
    public bool loop;
    [Range(0f,1f)]
    public float volume = 1;
    [Range(-3f,3f)]
    public float pitch = 1;
    public bool interupt = true;
}
}
