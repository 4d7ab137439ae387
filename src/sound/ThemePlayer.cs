using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using sound.data;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// Container for specific sound with all controll components
namespace sound {
/// <summary>
/// Single music player that keeps its instance across scenes and plays themes one after another,
/// fading between them.
/// </summary>
[Serializable]
public class ThemePlayer : MonoBehaviour
{
    [SerializeField] private bool quickSkip;
    [FormerlySerializedAs("GeneralThemes")]
    [SerializeField] private ThemeSoundKey[] generalThemes;
    private SoundStorageData[] _datas;
    private GameObject _go;
    private IEnumerator _themeLoop;

    // Store all audio sources
    private List<AudioSource> sources = new List<AudioSource>();

    public static ThemePlayer Instance;
    private int _currentKey = -1;
    private float _speed = 0.002f;
    private ThemeCirculator _circulator;
    
    private void Start()
    {
        if (!Instance)
        {
            Instance = this;
            // Only the first instance is kept; any later copy destroys its own GameObject.
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    
        _circulator = ThemeCirculator.LoadCirculator(generalThemes);
        // Theme keys are cast straight to indices, so they must follow the order of this storage
        // list.
        var datas = Resources.Load<SoundStorageScr>("Sounds/SoundUtility/Sound_Storage_Themes").sounds.ToArray();
        Init(datas);
    }
    
    public void PlayThemeCirculation()
    {
        Play(ThemeCirculation());
    }

    // Execute theme circulation - randomly select theme from less used themes
    private int ThemeCirculation()
    {
        // Picks one of the least used themes at random, so every theme is played once before any
        // is repeated.
        var minUsed = _circulator.themeUsed.Min(v => v.timesUsed);
        var nextKey = _circulator.themeUsed.Where(v => v.timesUsed == minUsed).Random().soundKey;
        _circulator.IncTheme(nextKey);

        Debug.Log($"Next music theme: {nextKey}");
        return (int)nextKey;
    }

    // Stop current theme and play selected
    private void Play(int themeKey)
    {
        // The previous fade-in or wait stops here, so only one theme loop runs.
        if (_themeLoop != null) StopCoroutine(_themeLoop);
        // Fade out and fade in run at the same time, so the two themes cross-fade; a theme picked
        // again only fades in anew, as fading it out would stop it.
        if (themeKey != _currentKey) StartCoroutine(StopFadeOut_C(_currentKey));
        _themeLoop = PlayFadeIn_C(themeKey);
        StartCoroutine(_themeLoop);
    }

    // Smoothly fade out current theme and stop it
    private IEnumerator StopFadeOut_C(int currKey)
    {
        if (currKey < 0) yield break;
        // Starts from full source volume, not the stored level, so a quieter theme jumps up for
        // one frame before the fade.
        sources[currKey].volume = 1;
        var value = 0f;
        while (value < 1)
        {
            // A step of 0.002 per frame is 500 frames, about 8 seconds at 60 fps.
            value = Mathf.Clamp01(value + _speed);
            sources[currKey].volume = (1f - value) * _datas[currKey].volume;
            yield return null;
        }

        sources[currKey].Stop();
    }

    // Smoothly fade in theme while playing it
    private IEnumerator PlayFadeIn_C(int themeKey)
    {
        _currentKey = themeKey;
        sources[themeKey].volume = 0;
        sources[themeKey].Play();
        var startedAt = Time.time;

        var value = 0f;
        while (value < 1)
        {
            value = Mathf.Clamp01(value + _speed);
            sources[themeKey].volume = _datas[themeKey].volume * value;
            yield return null;
        }

        _themeLoop = CurrentlyPlayed_C(_currentKey, Time.time - startedAt);
        StartCoroutine(_themeLoop);
    }

    // Wait for current theme to end
    private IEnumerator CurrentlyPlayed_C(int currTheme, float played)
    {
        // Waits through the clip (twice if it loops), minus 5 seconds, counted from the clip's
        // start (the fade-in already played), so the next fade starts before the end. For a 120 s
        // looping clip that is 235 s from its start.
        var waitFor = sources[currTheme].clip.length * (_datas[currTheme].loop ? 2 : 1) - 5 - played;
        // quickSkip changes themes every 10 seconds, for testing.
        if (quickSkip) waitFor = 10;
        yield return new WaitForSeconds(waitFor);
        Play(ThemeCirculation());
    }
    
    public void Init(SoundStorageData[] datas)
    {
        var mixers = Resources.LoadAll<UnityEngine.Audio.AudioMixerGroup>("Sounds/MainAudioMixer");

        var mixerGroups = mixers.ToList();

        var group = mixerGroups.Find(v => v.name == "Music");
        _datas = datas;
        _go = gameObject;

        foreach (var data in _datas)
        {
            // Create and add to records AudioSource container
            var source = _go.AddComponent<AudioSource>();

            source.playOnAwake = false;

            // Initialize data
            source.clip = data.clip;
            source.volume = data.volume;
            source.pitch = data.pitch;
            source.loop = data.loop;
            source.outputAudioMixerGroup = group;
            sources.Add(source);

            Debug.Log($"Source {source.clip} created, max vol: {source.volume}, loop: {source.loop}");
        }
    }
}

}
