/*
 * A storage that, after its backpack is built, optionally clears it and then adds each
 * inspector-defined material and count pair. The predefined content is added again on every Init,
 * after anything already in the backpack unless clearing is enabled.
 */
using logic;
using UnityEngine;
using Utilities.tools;
using world.data;


namespace world.land.environment
{
    public class StorageInterPredefined : StorageInterObject
    {
        [SerializeField]
        private Pair<ResMatType, int>[] _predefinedContent;
        
        [SerializeField]
        private bool _ignoreSavedData;
        protected override void Init()
        {
            base.Init();

            if (_ignoreSavedData)
            {
                _storageBackPack.Clear();
            }
            
            for (int i = 0; i < _predefinedContent.Length; i++)
            {
                var pair = _predefinedContent[i];
                
                _storageBackPack.AddItem(pair.a, pair.b);
            }
        }
    }
}
