using general.managers.prefabs;
using UnityEngine;

namespace sound
{
/// <summary>
/// Static entry point for system sounds and music. It sets itself up on first access.
/// </summary>
public static class SoundManager
{
    private static SoundPlayer _soundPlayer;
    private static ThemePlayer _themePlayer;
    private static ThemePlayer ThemePlayer => _themePlayer ??= ThemePlayer.Instance;
    
    // Static constructor, it is call before first use of SoundManager by CLR(C# runtime environment) - it is auto engine function
    static SoundManager()
    {
        // Runs on the first access to any member, which creates the SoundPlayer object at that
        // moment.
        Init();
    }
    
    // Creating Sound player
    public static void Init()
    {
        // Take all sounds from the storage
        var data = DataPrefabManager.I.systemSoundStorage;

        // Create Game Object 
        var go = new GameObject("SoundPlayer");
        
        // Making Game Object DontDestroyOnLoad to avoid losing it when the scene will be changed
        Object.DontDestroyOnLoad(go);
        
        // Adding SoundPlayer to the Game Object
        _soundPlayer = go.AddComponent<SoundPlayer>();
        
        // Initialize Sound Player
        _soundPlayer.Init(data.sounds.ToArray());
    }

    public static void Bleh()
    {
        Debug.Log("Bleh");
    }

    /// <summary>
    /// The key enum is offset by one because None is 0; the key value minus 1 gives the index in
    /// the storage list.
    /// </summary>
    public static void PlaySound(SysSoundKey soundKey)
    {
        if (soundKey == SysSoundKey.None) return;
        // The key must map to an index that exists in the storage list, or the list access throws.
        _soundPlayer.PlaySound((int)soundKey - 1);
    }

    public static void PlayAnyTheme() => ThemePlayer.PlayThemeCirculation();
}
}
