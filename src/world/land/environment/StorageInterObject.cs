/*
 * A storage container. Init builds a named backpack from the inspector volume, name and tag. The
 * inherited UI action opens the header with that single backpack as both receiver and emitter, and
 * GetBackpackStorages exposes the same instance.
 */
using logic;
using ui.trackers.nodes;
using UnityEngine;
using Utilities.random;
using world.land.environment.enums;


namespace world.land.environment
{
    public class StorageInterObject : InterObjectWithUi
    {
        [SerializeField] private string storageTag = "Storage";
        [SerializeField] private string storageName = "Storage";
        [SerializeField] private int storageVolume = 10;
        
        [SerializeField]
        Color[] colors = new[] {Color.white, Color.white, Color.white};
        [SerializeField]
        MeshRenderer[] meshes = new MeshRenderer[3];

        protected VirtualBackpackBase _storageBackPack;

        public VirtualBackpackBase StorageBackpack => _storageBackPack;

        protected override void Init()
        {
            // Until this line runs, _storageBackPack is null. Subclasses that override Init
            // therefore need to call base.Init before touching it, as StorageInterPredefined does.
            _storageBackPack = new VirtualBackpackWithName(storageVolume, 0, storageName, storageTag, false);
        }

        private VirtualBackpackBase _playerVbp;
        private void Start()
        {
            
        }
        
        public override InterObjectType GetInterType()
        {
            return InterObjectType.Storage;
        }

        protected override PinPointNodeBase PinPointNode() => general.managers.prefabs.PrefabManager.I.storagePpNode;
        
        
        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            return new[] {_storageBackPack};
        }

        public override string GetObjName()
        {
            return storageName;
        }

        protected override InterObject GetObject()
        {
            return this;
        }

        protected override VirtualBackpackBase EmitterVbp()
        {
            return _storageBackPack;
        }

        protected override VirtualBackpackBase ReceiverVbp()
        {
            return _storageBackPack;
        }

        [ContextMenu("Get Random ID")]
        public void GetRandomId()
        {
            // An inspector context-menu helper that replaces the storage tag with a fresh value
            // from RandId.G(12).
            storageTag = RandId.G(12);
        } 
    }
}
