/*
 * An asset that stores icon and colour data for each point-of-interest type.
 */
using System;
using System.Linq;
using UnityEngine;

namespace data.scriptable.ui
{
    [CreateAssetMenu(fileName = "Poi Icon Sheet", menuName = "ScriptableObjects/Data/Ui/Poi Sheet", order = 0)]
    public class PoiIconSheet : ScriptableObject
    {
        [Serializable]
        public enum PoiType
        {
            General,
            Home,
            Meteor,
            Oxygen,
            Power
        }

        [Serializable]
        public class PoiPointerData
        {
            public PoiType poiType;
            public Sprite icon;
            /// <summary>
            /// Both colours default to white for new entries.
            /// </summary>
            public Color color = Color.white;
            public Color iconColor = Color.white;
        }

        public PoiPointerData[] poiData;

        /// <summary>
        /// Returns the first entry matching the type, or logs an error and returns null when none
        /// exists. The whole entry is returned, so callers get the icon and both colours together.
        /// </summary>
        public PoiPointerData GetData(PoiType rmt)
        {
            PoiPointerData resourceItem = poiData.FirstOrDefault(r => r.poiType == rmt);
            if (resourceItem == null)
            {
                Debug.LogError($"ResourceIconSheet does not contains sprite for {rmt}");
                return null;
            }

            return resourceItem;
        }
    }
}
