using System.Collections.Generic;
using UnityEngine;

namespace sound
{
// SoundStorage Scriptable Object
// - хранит в себе контейнеры с указанием добавления в меню Create для использования при создании контейнера.
[CreateAssetMenu(
    fileName = "Sound_Storage", 
    menuName = "ScriptableObjects/Storage/Sound", 
    order = 1)]
public class SoundStorageScr : ScriptableObject
{ 
    /// <summary>
    /// The order of this list sets the index, and so the value each SysSoundKey has to match.
    /// </summary>
    public List<SoundStorageData> sounds = new List<SoundStorageData>();
}
}
