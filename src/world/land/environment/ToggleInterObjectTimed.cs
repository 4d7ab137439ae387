/*
 * A toggle that takes time. A click while unlocked plays the multi-tool animation and starts a
 * timed run of _workTimeSec seconds. The run reports progress to a subscribed value node and
 * invokes OnToggle when it finishes. A busy flag stops runs from overlapping, and BreakConnection
 * or destruction cancels the run and detaches the progress node.
 */
using Cysharp.Threading.Tasks;
using logic;
using player;
using System;
using System.Threading;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.Events;
using Utility.Tools;
using world.data;
using world.land.environment.enums;


namespace world.land.environment
{
    public class ToggleInterObjectTimed : ToggleInterObject
    {
        
        private CancellationTokenSource _source;
        private event Action<float> OnProgressChange;
        
        [SerializeField]
        private float _workTimeSec = 5;
        
        private IValueChange<float> _progNode;

        /// <summary>
        /// This override is empty, so the base log listener is never added to OnToggle here.
        /// </summary>
        protected override void Init()
        {
        }


        public override InterObjectType GetInterType()
        {
            return InterObjectType.Worksite;
        }

        protected override PinPointNodeBase PinPointNode()
        {
            return general.managers.prefabs.PrefabManager.I.CustomProgPpNode;
        }

        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {
            return () =>
            {
                if (Utility.Lockers.Locker.Interactions.Locked)
                { return; }
                
                PlayerAniTools.MultiTool(dataPack.figAni, true);
                
                StartInteraction();
            };
        }


        private bool _busy;

        private void StartInteraction()
        {
            // While a run is active, further clicks still play the animation but do not restart
            // the timer.
            if (_busy) { return; }
            _busy = true;
            
            _source?.Cancel();
            _source = new CancellationTokenSource();
            Debug.Log("Toggle object: " + _toggleName + " interacted with");
            // The task is not awaited. It runs on its own and clears _busy itself when it
            // completes.
            WaitAndToggle(_source.Token);
        }

        private async UniTask WaitAndToggle(CancellationToken sourceToken)
        {
            await AniTool.AnimateAsync(_workTimeSec, i =>
            {
                OnProgressChange?.Invoke(i);
            }, sourceToken);
            
            OnToggle?.Invoke();
            _busy = false;
        }

        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            return System.Array.Empty<VirtualBackpackBase>();
        }

        public override void BreakConnection()
        {
            base.BreakConnection();
            _source?.Cancel();
            Unsubscribe();
            
            // The flag is reset here so the object can be started again straight after a cancel.
            _busy = false;
        }

        private void Unsubscribe()
        {
            if (_progNode != null)
            {
                OnProgressChange -= _progNode.ChangeValue;
            }
        }

        private void OnDestroy()
        {
            _source?.Cancel();
            Unsubscribe();
        }

        /// <summary>
        /// Only the latest node is remembered for Unsubscribe. Subscribing a second node without
        /// breaking the connection first leaves the earlier one attached to OnProgressChange.
        /// </summary>
        public void SubProgress(IValueChange<float> progNode)
        {
            _progNode = progNode;
            OnProgressChange += _progNode.ChangeValue;
        }
    }
}
