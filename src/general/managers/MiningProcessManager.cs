using System;
using System.Collections.Generic;
using logic;
using UnityEngine;
using Utilities;
using world.land.environment;


namespace general.managers
{
    /// <summary>
    /// Coroutine-free mining driven by LateUpdate; per-backpack timestamps decide when each unit is
    /// mined.
    /// </summary>
    public   class MiningProcessManager : IMiningProcess, IDisposable
    {
        

        // resourceNodeBase    backpack to be destributed to
        private bool _transReceiversIsDirty = false; // if this is dirty work calculation of this frame was escaped  
        private Dictionary<ResourceNodeBase, List<VirtualBackpackBase>> _transReceivers = new();
        private Dictionary<VirtualBackpackBase, float> _vbpStartTs = new();
        private Dictionary<VirtualBackpackBase, float> _vbpEndTs = new();
        private Dictionary<VirtualBackpackBase, Action<bool>> _boolHandlers = new();
        private List<ResourceNodeBase> _obsoleteNodes = new List<ResourceNodeBase>();

        public MiningProcessManager()
        {
                // Must be undone through Dispose, or Runner keeps calling Update on this instance.
                Runner.Instance.OnLateUpdate += Update;

        }

        private void Update()
        {
            if (_transReceiversIsDirty)
            {
                _transReceiversIsDirty = false;
                return;
            }
            else
            { UpdateHandlers(); }
        }

        private void UpdateHandlers()
        {
            foreach (var kvp in _transReceivers)
            {
                // Iterates over a copy in reverse because Mine can call StopMining, which removes
                // from the list.
                var backpacks = kvp.Value.ToArray();
                
                for (var index = backpacks.Length-1; index >= 0; index--)
                {
                    var backpack = backpacks[index];
                    if (_boolHandlers.TryGetValue(backpack, out var handler))
                        Mine(backpack, kvp.Key, handler);
                }
            }

            // Nodes are removed only after the loop, since changing _transReceivers while
            // iterating it would throw.
            if (_obsoleteNodes.Count > 0)
            {
                foreach (var node in _obsoleteNodes)
                {
                   _transReceivers.Remove(node);
                }
                _obsoleteNodes.Clear();
            }
        }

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
                   // Timestamps and handler are set before adding, because Mine reads _vbpEndTs
                   // for every listed backpack.
                   SetBackpack(backpack, additionalHandlers);
                    _transReceivers[node].Add(backpack);
                }
            }
            // if there is no receivers create dict with new collection
            else
            {
                SetBackpack(backpack, additionalHandlers);
                _transReceivers[node] = new List<VirtualBackpackBase>(){backpack};
            }
        }

        private void SetBackpack(VirtualBackpackBase backpack, Action<bool> additionalHandlers)
        {
            // The first unit arrives one full delay after starting.
            _vbpEndTs[backpack] = Time.time + backpack.AcquisitionDelay();
            _vbpStartTs[backpack] = Time.time;
            _boolHandlers[backpack] = additionalHandlers;
        }

        // mining process
        private void Mine(VirtualBackpackBase backpack, ResourceNodeBase node, Action<bool> additionalHandlers = null)
        {
            // Progress is sent as 0 every frame before the real value, and the handler gets true
            // every frame, not only at start.
            backpack.events.MineProgress(0, node);
            additionalHandlers?.Invoke(true);
            // "if": means it is not time to mine yet
            if (Time.time < _vbpEndTs[backpack] && backpack.CanAcquire() && node.CanMine())
            {
                float timeLeft = _vbpEndTs[backpack] - Time.time;
                float processValue = (1f - timeLeft / backpack.AcquisitionDelay());
                backpack.events.MineProgress(processValue, node);
                return;
            }

            // "else": means it is time to mine
            else if ( node.CanMine() && backpack.CanAcquire())
            {
                //item counts as acquired with current delay 

                bool isDone = node.TryToMine(1);
                // saving item to virtual backpack
                backpack.AddItem(node.ResType(), 1);
                // updating next mining operation cycle
                // mine done
                _vbpEndTs[backpack] = Time.time + backpack.AcquisitionDelay();
                _vbpStartTs[backpack] = Time.time;

                return;
            }
            // stop mining, release the virtual backpack off operations
            else
            {
                // Runs when the node or backpack can no longer take part; the frame after is
                // skipped via the dirty flag.
                StopMining(node, backpack, additionalHandlers);
            }
        }
        public void StopMining(ResourceNodeBase resNode, VirtualBackpackBase vbp, Action<bool> additionalHandlers)
        {
            // set it dirty so update will be called only after  foreach-saving iteration
            _transReceiversIsDirty = true;
            
            // Clears timestamps and calls the handler with false before the backpack leaves the
            // node's list.
            CleanBackpack(vbp);

            // removing backpack from receivers adress
            if(_transReceivers.TryGetValue(resNode, out var list))
            {
                list.Remove(vbp);
                // removing the receiving address if it receive no more backpacks 
                if (!resNode.CanMine())
                {
                    // cleaning old backpack 
                    foreach (VirtualBackpackBase otherBackpack in list)
                    {
                        // Other backpacks stay in the list but lose their handler, so
                        // UpdateHandlers no longer mines them.
                        CleanBackpack(otherBackpack);
                    }
                    /*
                     delete list of other backpacks from transreceivers
                     */
                    _obsoleteNodes.Add(resNode);
                }
            }
        }

        private void CleanBackpack(VirtualBackpackBase backpack)
        {
            _vbpStartTs.Remove(backpack);
            _vbpEndTs.Remove(backpack);
            var handler =  _boolHandlers.GetOrNull(backpack);
            // The entry is removed, and its handler invoked, only if present, so a backpack cleaned
            // twice is notified once; an entry with no handler goes too, or Mine would run on it.
            if (_boolHandlers.ContainsKey(backpack))
            {
                handler?.Invoke(false);
                _boolHandlers.Remove(backpack);
            }
        }

        public void Dispose()
        {
                Runner.Instance.OnLateUpdate -= Update;

        }
    }
}
