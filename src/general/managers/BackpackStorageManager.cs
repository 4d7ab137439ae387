/*
 * Keeps virtual backpacks in a static dictionary keyed by tag. Each new backpack is filled from
 * its saved content and then subscribed to saving; a repeated tag logs an error and leaves the
 * stored backpack unchanged.
 */
using System.Linq;
using core.scene;
using general.managers.saves;
using logic;
using UnityEngine;

namespace general.managers {
    public static class BackpackStorageManager {
        private static System.Collections.Generic.Dictionary<string, VirtualBackpackBase> _vbpDict 
            = new System.Collections.Generic.Dictionary<string, VirtualBackpackBase>();

        public static void TryAddBackpack(VirtualBackpackBase vbp) {
            string tag = vbp.Tag;
            if (_vbpDict.Keys.Contains(tag)) {
                Debug.LogError($"Virtual backpack {tag} already exists");
                return;
            }

            // Content is parsed before storing so the backpack is registered already holding its
            // saved items.
            vbp.ParseContent(SaveSystem.GetVbpContent(tag));
            _vbpDict[tag] = vbp;
            vbp.SubToSave();
        }
    }
}
