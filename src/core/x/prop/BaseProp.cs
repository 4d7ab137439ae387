/*
 * Base of a dependency graph of nodes that recompute once per Tick after their inputs change.
 * Touch spreads a modified state down to children, and each child counts in ModifiedParents the
 * parents that are not yet valid; Settle runs DoUpdate, marks the node valid and settles each
 * child whose count drops to zero. Tick first touches and settles the always-watched nodes, then
 * drains the shared Modified queue, which AVar.Set and the parent-editing methods fill. Destroy
 * defers removal while a node or one of its parents is settling, because Settle is iterating their
 * child lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace core.x.prop
{
    public abstract class BaseProp
    {
        /// <summary>
        /// Changed in the constructor and the finalizer, so it counts instances not yet collected
        /// rather than nodes still in the graph.
        /// </summary>
        private static int Count = 0;

        protected readonly List<BaseProp> Parents = new List<BaseProp>();

        protected NodeState State;
        
        private Prop<bool> _updateCondition;
        private bool _destroyed = false;
        private readonly List<BaseProp> _children;
        private readonly List<BaseProp> _settledChildren = new List<BaseProp>(8);
        private bool _inSettle;
        /// <summary>
        /// Number of parents not yet valid; a node updates only when this reaches zero.
        /// </summary>
        protected int ModifiedParents;
        private static readonly List<BaseProp> Watchers = new List<BaseProp>(8);
        private static readonly List<BaseProp> Modified = new List<BaseProp>(8);
        private static bool _modifiedLock;
        private static readonly List<BaseProp> Roots = new List<BaseProp>();
        private static bool _validate;

        protected BaseProp()
        {
            _children = new List<BaseProp>(8);
            Count++;
        }

        ~BaseProp()
        {
            Count--;
        }

        public static void PrintCount()
        {
            UnityEngine.Debug.Log("Prop count = " + Count);
        }

        protected virtual void Touch(NodeState newState, bool incUnsettled)
        {
            if (_destroyed) return;

            if (incUnsettled) ModifiedParents++;

            // Children count only the first touch of a valid node; a node that is already modified
            // passes nothing on, so repeated touches before settling do not add to the children's
            // counts.
            if (State == NodeState.Valid || (State == NodeState.Unknown && newState == NodeState.Modified))
            {
                TouchChildren(newState, State == NodeState.Valid);
                State = newState;
            }
        }

        protected void TouchChildren(NodeState newState, bool incUnsettled)
        {
            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].Touch(newState, incUnsettled);
            }
        }

        protected void AddParents(List<BaseProp> parents, bool isAsync = true)
        {
            if (_destroyed) return;
            if (parents.Count == 0) return;

            foreach (var parent in parents)
            {
                if (parent.State != NodeState.Valid) ModifiedParents++;
                Parents.Add(parent);
                parent._children.Add(this);
            }

            // A settled node with no pending parent is queued, since no parent's Settle will reach
            // it; isAsync false lets a node that is already updating skip the queue.
            if (State == NodeState.Valid && ModifiedParents == 0 && isAsync)
            {
                AddToModified(this);
            }

            // This touch marks the node as modified, so its next Settle runs DoUpdate.
            Touch(NodeState.Modified, false);
        }

        protected void AddParent(BaseProp parent, bool isAsync = true)
        {
            if (_destroyed) return;

            if (parent.State != NodeState.Valid) ModifiedParents++;
            Parents.Add(parent);
            parent._children.Add(this);

            if (State == NodeState.Valid && ModifiedParents == 0 && isAsync)
            {
                AddToModified(this);
            }

            Touch(NodeState.Modified, false);
        }

        protected void RemoveParents(List<BaseProp> parents, bool isAsync = true)
        {
            if (_destroyed) return;
            if (parents.Count == 0) return;
            
            foreach (var parent in parents)
            {
                // Removing an unsettled parent lowers the pending count, and a node left with none
                // is queued to recompute without that parent.
                if (parent.State != NodeState.Valid) ModifiedParents--;
                Parents.Remove(parent);
                parent._children.Remove(this);
            }

            if (ModifiedParents == 0 && isAsync)
            {
                AddToModified(this);
            }

            Touch(NodeState.Modified, false);
        }

        protected virtual void DoUpdate()
        {
        }

        private void Settle()
        {
            if(_destroyed) return;
            if (_updateCondition != null && !_updateCondition.Get()) return;

            _inSettle = true;
            _settledChildren.Clear();

            if (State == NodeState.Modified) DoUpdate();

            if (ModifiedParents != 0 && State == NodeState.Valid) throw new InvalidOperationException("How is this possible?");

            // Example with a shared child C whose parents A and B are both modified: its count is
            // 2, A settling makes it 1, and B settling makes it 0 and settles C once.
            if (ModifiedParents == 0 && State != NodeState.Valid)
            {
                State = NodeState.Valid;
                // Children settled here are recorded, so any marked destroyed during the pass are
                // removed after the iteration ends.
                var length = _children.Count;
                for (var i = 0; i < length; i++)
                {
                    var child = _children[i];
                    child.ModifiedParents--;

                    if (child.ModifiedParents == 0)
                    {
                        child.Settle();
                        _settledChildren.Add(child);
                    }
                }
            }
            
            foreach (var child in _settledChildren.Where(v=>v._destroyed))
            {
                child.DestroyAction();
            }

            _inSettle = false;
            // Destroyed during its own update: removed now, unless a settling parent does it.
            if (_destroyed) Destroy();
        }

        private void Validate()
        {
            // Nodes gated by UpdateOn can stay modified as a normal state, so their subtrees are
            // not checked.
            if (_updateCondition != null) return;

            if (State != NodeState.Valid) throw new InvalidOperationException("State must be valid");
            if (ModifiedParents != 0) throw new InvalidOperationException("Modified parents must be null");

            foreach (var child in _children)
            {
                child.Validate();
            }
        }

        public void UpdateOn(Prop<bool> condition)
        {
            BaseProp cBase = condition;
            // The condition joins as a parent; while it reads false, Settle returns early and
            // leaves this node modified until a later settle finds it true.
            if(cBase.State != NodeState.Modified) throw new InvalidOperationException("condition is expected to be modified");
            
            AddParent(cBase);
            _updateCondition = condition;
        }

        protected void AddToModified(BaseProp prop)
        {
            if (_modifiedLock) throw new InvalidOperationException("Modified is currently iterating");
            Modified.Add(prop);
        }

        protected void WatchAlways(BaseProp prop)
        {
            Watchers.Add(prop);
        }

        protected void StopWatching(BaseProp prop)
        {
            Watchers.Remove(prop);
        }

        public void Destroy()
        {
            // Removal is deferred while this node or a parent is settling, because Settle iterates
            // those child lists; the flag lets the settle pass finish the removal.
            if (_inSettle || Parents.Any(v => v._inSettle))
            {
                _destroyed = true;
                return;
            }
            DestroyAction();
        }

        private void DestroyAction()
        {
            foreach (var parent in Parents)
            {
                parent._children.Remove(this);
            }
            
            Parents.Clear();

            var childrenCount = _children.Count;
            // Iterates backwards because each child's removal takes it out of this list.
            for (var i = childrenCount - 1; i >= 0; i--)
            {
                _children[i].Destroy();
            }

            _children.Clear();
        }

        protected static void AddRoot(BaseProp root)
        {
            // Roots are collected only in debug mode, for Validate after each Tick; nodes created
            // before SetDebugMode(true) are not checked.
            if (_validate) Roots.Add(root);
        }

        public static void Tick()
        {
            foreach (var watcher in Watchers)
            {
                watcher.Touch(NodeState.Modified, false);
            }

            foreach (var watcher in Watchers)
            {
                if (watcher.ModifiedParents == 0)
                {
                    watcher.Settle();
                }
            }

            // FIFO queue. Nodes that still have pending parents are skipped, since their last
            // parent's Settle reaches them, and nodes queued during settling are handled in the
            // same loop.
            while (Modified.Count > 0)
            {
                var node = Modified[0];
                Modified.RemoveAt(0);
                if (node.ModifiedParents == 0)
                {
                    node.Settle();
                }
            }
            
            Modified.Clear();
            if (_validate)
            {
                foreach (var root in Roots)
                {
                    root.Validate();
                }
            }
        }

        public static void CleanUp()
        {
            Watchers.Clear();
            Modified.Clear();
            Roots.Clear();

            _modifiedLock = false;
        }

        public static void SetDebugMode(bool enabled)
        {
            _validate = enabled;
        }
    }
}
