/*
 * Editor-creatable asset that only holds an inspector-editable string array named scenes.
 */
using UnityEngine;

namespace Utilities.Data.storage {
    [CreateAssetMenu( fileName = "SceneJumper_Storage", menuName = "ScriptableObjects/Storage/Scene Jumper Storage", order = 1)]
    public class SceneJumperStorage : ScriptableObject {
 
        public string[] scenes;
    }
}
