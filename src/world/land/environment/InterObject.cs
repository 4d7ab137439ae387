/*
 * Base for clickable world objects that need a collider. On Awake it caches its transform, draws a
 * random runtime key and calls the subclass Init. Later, AddButtonToPivot spawns the subclass's
 * pin prefab under a pivot, lets the subclass customise it, and wires it with the rebuilt data
 * pack, the subclass action and the pack's backpack.
 */
using logic;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.Events;
using world.data;
using Utilities.random;



namespace world.land.environment
{
    [RequireComponent(typeof(Collider))]
    public abstract class InterObject : MonoBehaviour
    {
        protected Transform tf;
        public string RuntimeKey { get; private set; }
        public bool Ignore;

        private void Awake()
        {
            tf = transform;
            // The key is assigned before Init, so it is already set inside any subclass Init.
            RuntimeKey = RandId.G(12);
            Init();
        }

        protected abstract void Init();
        

        public abstract world.land.environment.enums.InterObjectType GetInterType();
        protected abstract PinPointNodeBase PinPointNode();
        
        
        
        public void AddButtonToPivot(Transform pivot, InterDataPack dataPack)
        {
            CreatePinNode(pivot, dataPack, PinPointNode());
        }

        protected void CreatePinNode(Transform pivot, InterDataPack dataPack, PinPointNodeBase pinPointNode)
        {
            var btn = Instantiate(pinPointNode, pivot.position, pivot.rotation, pivot);
            SetUpNode(btn);

            // The pack is rebuilt around GetObject() before use, and both the node data and the
            // action below read this rebuilt pack rather than the caller's.
            dataPack = new InterDataPack(dataPack, GetObject());

            btn.SetNodeData(
                    dataPack.interObj,
                    InterObjectAction(dataPack),
                    dataPack.vBackPack
                );
        }

        protected abstract UnityAction InterObjectAction(InterDataPack dataPack);

        protected virtual void SetUpNode(PinPointNodeBase btn)
        {
        }

        /// <summary>
        /// Plain string equality against the key drawn in Awake.
        /// </summary>
        public bool MatchKey(string interObjectKey) => RuntimeKey.Equals(interObjectKey);

        public abstract VirtualBackpackBase[] GetBackpackStorages();

        public abstract string GetObjName();

        public virtual void BreakConnection()
        {
            
        }

        protected abstract InterObject GetObject();
    } 
}
