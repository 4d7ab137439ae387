/*
 * An interactable that fires an inspector UnityEvent when its pin is clicked while interactions
 * are unlocked. It uses the customizable pin prefab, writes its name and sprite onto that node,
 * and exposes no storage.
 */
using world.data;
using UnityEngine;
using UnityEngine.Events;
using Utility.Lockers;
using world.land.environment.enums;
using logic;
using ui.trackers.nodes;


namespace world.land.environment
{
    public class ToggleInterObject : InterObject
    {
        [SerializeField]
        protected string _toggleName;
        
        [SerializeField]
        protected Sprite _toggleSprite;
        
        [SerializeField]
        protected  UnityEvent OnToggle;


        protected override void Init()
        {
            // This adds a log listener alongside any listeners set in the inspector. Subclasses
            // that override Init without calling base do not get it.
            OnToggle.AddListener(() => Debug.Log("Toggle " + _toggleName));
            
        }


        public override InterObjectType GetInterType()
        {
            return InterObjectType.Generic;
        }

        protected override PinPointNodeBase PinPointNode()
        {
            return general.managers.prefabs.PrefabManager.I.CustomPpNode;
        }

        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {

            return () =>
            {
                if (Locker.Interactions.Locked)
                {
                    return;
                }

                OnToggle.Invoke();
            };
        }

        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            return System.Array.Empty<VirtualBackpackBase>();
        }

        public override string GetObjName()
        {
            return _toggleName;
        }

        protected override InterObject GetObject()
        {
            return this;
        }

        protected override void SetUpNode(PinPointNodeBase btn)
        {
            // The direct cast throws InvalidCastException if the prefab from PinPointNode is not a
            // CustomizablePinPointNode. ToggleInterObjectTimed swaps the prefab but keeps this
            // setup.
            var node = (CustomizablePinPointNode) btn;

            node.SetCaption(_toggleName);
            node.SetIcon(_toggleSprite);
        }

    }
}
