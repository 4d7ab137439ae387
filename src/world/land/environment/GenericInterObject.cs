/*
 * A placeholder interactable with no behaviour. It reports the Generic type, uses the shared
 * generic pin prefab, gives that pin an action that does nothing, and logs an error whenever
 * something asks it for storage.
 */
using logic;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.Events;
using world.data;
using world.land.environment.enums;


namespace world.land.environment
{
    public class GenericInterObject :  InterObject
    {
        protected override void Init()
        {
            
        }

        public override InterObjectType GetInterType()
        {
            return InterObjectType.Generic;
        }

        protected override PinPointNodeBase PinPointNode()
        {
            return general.managers.prefabs.PrefabManager.I.genericPpNode;
        }

        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {
            return () =>
            {
                
            };
        }

        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            Debug.LogError("Tried to access to backpack of Generic Object. " +
                           "Generic objects are only for testing");

            // The error is only logged, and an empty array is still returned, so callers that loop
            // over storages get no entries rather than null.
            return new VirtualBackpack[0];
        }

        public override string GetObjName()
        {
            return "Generic Object";
        }

        protected override InterObject GetObject()
        {
            return this;
        }
    }
}
