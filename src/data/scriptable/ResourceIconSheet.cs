/*
 * Maps resource types to icon sprites in a ScriptableObject asset.
 */
using System;
using System.Linq;
using UnityEngine;
using world.data;

namespace data.scriptable
{
    [CreateAssetMenu(fileName = "Resource Icon Sheet", menuName = "ScriptableObjects/SpreadSheets/Resources", order = 0)]
    public class ResourceIconSheet : ScriptableObject
    {
        [Serializable]
        public class ResourceIconItem
        {
            
            public ResMatType resType;
            public Sprite sprite;
        }
        
        public ResourceIconItem[] resourcesItems;

        /// <summary>
        /// Searches resourcesItems in order, so the first entry with a matching type wins when
        /// types repeat. A missing type logs an error and returns null, which callers must handle.
        /// </summary>
        public Sprite GetIcon(ResMatType rmt)
        {
            ResourceIconItem resourceItem = resourcesItems.FirstOrDefault(r => r.resType == rmt);
            Debug.Log($"Get Icon - Resource Item: {rmt}");

            if (resourceItem == null)
            {
                Debug.LogError($"ResourceIconSheet does not contains sprite for {rmt}");
                return null;
            }

            return resourceItem.sprite;
        }
    }
}
