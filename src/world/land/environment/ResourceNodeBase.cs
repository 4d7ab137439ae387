/*
 * A mineable resource node. Setup code gives it a material type, which spawns the matching display
 * model, plus start and current amounts and its tile and cell coordinates. Its pin switches mining
 * on or off through the game's mining process. Each successful mine removes one unit, notifies
 * subscribers with the new amount and writes that amount to the save system under the stored
 * coordinates.
 */
using general.managers.prefabs;
using general.managers.saves;
using player;
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using Unity.Mathematics;
using Utility.Lockers;
using logic;
using ui.trackers.nodes;
using world.land.environment.enums;
using world.data;



namespace world.land.environment
{
    public class ResourceNodeBase : InterObject
    {
        [SerializeField]
        private ResMatType resType;

        [SerializeField] private DisplayObject[] displayObjects;

        [System.Serializable]
        private class DisplayObject
        {
            public ResMatType materialType;
            public GameObject obj;
        }

        [SerializeField]
        private int currentAmt;

        public int StartAmt => startAmt;

        public int CurrentAmount => currentAmt;

        [SerializeField]
        private int startAmt;
        
        public ResMatType ResType()
        {
            return resType;
        }

        public void SetType(ResMatType rmt)
        {
            resType = rmt;
            
            // Only the first entry with a matching material is spawned. With no match, the type
            // still changes but no model appears. Every call adds another child, so calling this
            // twice leaves both models in place.
            var obj = displayObjects.FirstOrDefault(v => v.materialType == rmt);

            if (obj != null)
            {
                Instantiate(obj.obj, tf.position, tf.rotation, tf);
            }
        }

        public void SetAmount(int start, int curr = -1)
        {
            startAmt = start;
            // Any negative current value means "same as start". For example, SetAmount(50) gives
            // 50/50 and SetAmount(50, 0) gives an empty node.
            currentAmt = curr < 0 ? start : curr;
        }
        
        public bool CanMine() => currentAmt > 0;

        public bool TryToMine(int mineAmt = 1)
        {
        
            // Once the amount reaches zero, this returns false without notifying or saving.
            if (currentAmt > 0)
            {
                currentAmt--;
                
                _onMineRes(currentAmt);

                // The save is keyed by _parentCoords and _cellCoords. These stay at int2 zero
                // unless SetCoords ran first.
                SaveSystem.SetResNodeValues(_parentCoords, _cellCoords, currentAmt,
                    "TestMapResources",
                    "ZeroLevel");
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// The mine callback starts as a no-op, so it can be invoked without a null check even when
        /// nothing has subscribed.
        /// </summary>
        private Action<int> _onMineRes = _ => {};
        private Action<float> _onProgSet = _ => {};


        /// <summary>
        /// To remove a subscription, pass the same delegate again with sub set to false.
        /// </summary>
        public void OnMineSub(Action<int> onMineUpd, bool sub = true)
        {
            if (sub)
            {
                _onMineRes += onMineUpd;
            }
            else
            {
                _onMineRes -= onMineUpd;
            }
        }

        
        
        protected override void Init()
        {
        }


        public override InterObjectType GetInterType()
        {
            return InterObjectType.OreNode;
        }

        protected override PinPointNodeBase PinPointNode()
        {
            return PrefabManager.I.resPpNode;
        }
        
        
        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {
            return () =>
            {
                Debug.Log("Inter Object Action, locked: " + Utilities.Ext.ColBool(Locker.Interactions.Locked));

                // A locked click returns after logging and leaves the mining state untouched.
                if (Locker.Interactions.Locked) { return; }
                
                // The mining process hands a bool to this callback, and the callback forwards it
                // to the mining animation of the figure named in the pack.
                core.GameManager.MiningProcess.SwitchMining(this, dataPack.vBackPack,
                    (b) =>
                    {
                        Debug.Log($"Data pack Fig Ani: {dataPack.figAni}");
                        PlayerAniTools.MineResource(dataPack.figAni, b);
                    });
            };
        }

        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            Debug.LogError("Something tried to reach ResourceNode's Backpack. ResourceNode has no backpack");
            return new VirtualBackpack[0];
        }

        public override string GetObjName()
        {
            return $"{ResType()} Node";
        }

        protected override InterObject GetObject()
        {
            return this;
        }

        private int2 _parentCoords;
        private int2 _cellCoords;

        public void SetCoords(int2 parentCoords, int2 coords)
        {
            _parentCoords = parentCoords;
            _cellCoords = coords;
        }
    }
}
