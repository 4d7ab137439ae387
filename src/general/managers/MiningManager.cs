using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using general.managers.prefabs;
using logic;
using UnityEngine;
using Utilities;
using world.land.environment;


namespace general.managers
{
    /// <summary>
    /// Coroutine-based mining: each backpack on a node runs its own loop, mining one unit per
    /// acquisition delay.
    /// </summary>
    public class MiningManager : MonoBehaviour, IMiningProcess
    {
        // resourceNodeBase    backpack to be destributed to  
        private Dictionary<ResourceNodeBase, List<VirtualBackpackBase>> _transReceivers = new();
        private Dictionary<VirtualBackpackBase, IEnumerator> _coroutines = new();
        private Dictionary<VirtualBackpackBase, IEnumerator> _subCor = new();
        private Dictionary<VirtualBackpackBase, Action<bool>> _handlers = new();

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
        }

        /// <summary>
        /// Calling this with a backpack already mining the node toggles it off instead of adding it
        /// twice.
        /// </summary>
        public void SwitchMining(ResourceNodeBase node, VirtualBackpackBase backpack, Action<bool> additionalHandlers = null)
        {      
            // adding new backpack if there is mining receivers is exist.  
            if (_transReceivers.ContainsKey(node))
            {
                //detect if it's old ob if so, then it's stopping 
                if (_transReceivers[node].Contains(backpack))
                {
                    StopMining(node, backpack, additionalHandlers);
                    return;
                }

                else
                { 
                    _transReceivers[node].Add(backpack);
                }
            }
            // if there is no receivers create dict with new collection
            else
            {
                _transReceivers[node] = new List<VirtualBackpackBase>(){backpack};
            }

            
            // A backpack mines one node at a time: one still mining another node is stopped there
            // first, so its older coroutine does not keep running.
            var mined = _transReceivers.FirstOrDefault(r => r.Key != node && r.Value.Contains(backpack)).Key;
            if (mined != null) StopMining(mined, backpack, _handlers.GetOrNull(backpack));

            // run mining process coroutine
            _coroutines[backpack] = MiningRoutine(backpack, node, additionalHandlers);
            _handlers[backpack] = additionalHandlers;
            StartCoroutine(_coroutines[backpack]);
            
            
        }
        // mining process
        private IEnumerator MiningRoutine(VirtualBackpackBase backpack, ResourceNodeBase node, Action<bool> additionalHandlers)
        {
            // Handlers get true at start and false in StopMining, so callers can track the mining
            // state.
            additionalHandlers?.Invoke(true);

            // Loops while the backpack has room; a full backpack falls through to StopMining.
            while (backpack.CanAcquire())
            {
                
                // Sub progress Bar
                _subCor[backpack]= SubProg_C(backpack, node);
                // A fresh progress-bar coroutine is started each cycle and tracked so it can be
                // cancelled early.
                StartCoroutine(_subCor[backpack]);
               
                // mine after delay
                yield return new WaitForSeconds(backpack.AcquisitionDelay());

                
                // One unit per cycle; when the node refuses, the progress bar is stopped and the
                // loop ends in StopMining, as it does for a full backpack.
                if (node.TryToMine(1)){
                    // saving item to virtual backpack
                    backpack.AddItem(node.ResType(), 1);
                } else { 
                    
                    // stop coroutine of progress bar
                    StopProgressCoroutine(backpack, node);
                    
                    break;}
            }

            // mining is done, stop
            StopMining(node, backpack, additionalHandlers);
        }


        /// <summary>
        /// Fills the bar from 0 to 1 over one acquisition delay, e.g. with a 2 s delay it shows 0.5
        /// after 1 s.
        /// </summary>
        private static IEnumerator SubProg_C(VirtualBackpackBase backpack, ResourceNodeBase resourceNodeBase)
        {
           
            
            backpack.events.MineProgress(0f, resourceNodeBase);
            float taskEndTime = Time.time + backpack.AcquisitionDelay();
            backpack.events.MineProgress(0f, resourceNodeBase);
            
            while (Time.time < taskEndTime)
            {
                float timeLeft = taskEndTime - Time.time;
                // Reads the delay each frame, so a changed delay alters the fill rate mid-cycle.
                float processValue = 1f - timeLeft / backpack.AcquisitionDelay();
                backpack.events.MineProgress(processValue, resourceNodeBase);
                yield return null;
            }
            // Forces a final 1 because the loop can end with the last value below 1.
            backpack.events.MineProgress(1f, resourceNodeBase);
            yield return null;
        }

        public void StopMining(ResourceNodeBase resNode, VirtualBackpackBase vbp, Action<bool> additionalHandlers)
        {
            Debug.Log($"Stop mining, coroutines has Backpack: {vbp}");
            // no already exist coroutine - stopping does not need
            if (!_coroutines.ContainsKey(vbp))
                return;

            // stop progress sub-coroutine
            StopProgressCoroutine(vbp, resNode);

            // stop existing mining coroutine
            StopCoroutine(_coroutines[vbp]);
            _coroutines.Remove(vbp);
            
            // removing backpack from registered list destination receivers
            additionalHandlers?.Invoke(false);

            // removing backpack from receivers adress
            _transReceivers[resNode].Remove(vbp);
            // removing the receiving address if it receive no more backpacks 
            if (resNode.CurrentAmount == 0)
            {
                // cleaning old backpack 
                foreach (VirtualBackpackBase otherBackpack in _transReceivers[resNode])
                {
                    // These other backpacks get their progress reset and their handler called too.
                    StopProgressCoroutine(otherBackpack, resNode);
                    _handlers.GetOrNull(otherBackpack)?.Invoke(false);
                    StopCoroutine(_coroutines[otherBackpack]);
                    _coroutines.Remove(otherBackpack);
                }
                // delete node or receivers list to save the resources
                _transReceivers.Remove(resNode);
            }
        }

        private void StopProgressCoroutine(VirtualBackpackBase vbp, ResourceNodeBase resNode)
        {
            // Returns null when no progress coroutine was ever started for this backpack.
            IEnumerator subCor = _subCor.GetOrNull(vbp);
            // The bar is reset to zero before stopping so the UI does not freeze mid-fill.
            vbp?.events.MineProgress(0f, resNode);
                 
                
            
            // stop coroutine of progress bar
            if (subCor is not null)
            {
                Debug.Log("Stop Progress Coroutine");
                StopCoroutine(subCor);
            }
        }
    }
}
