/*
 * Node that follows whichever node a selector picks from its parent's value, rewiring its parent
 * links when that choice changes.
 */
using System;
using System.Collections.Generic;

namespace core.x.prop
{
    public class ASwitch<T> : Prop<T>
    {
        private readonly Func<Prop<T>> _nodeSelector;
        private Prop<T> _curNode;

        private ASwitch(BaseProp parent, Func<Prop<T>> nodeSelector)
        {
            AddParent(parent);
            _nodeSelector = nodeSelector;
        }

        protected override void DoUpdate()
        {
            Prop<T> next = _nodeSelector();
            if (next != _curNode)
            {
                if(next!=null) AddParent(next, false);
                if(_curNode!=null) RemoveParents(new List<BaseProp> {_curNode}, false);
                _curNode = next;
            }

            // A newly chosen node that has not settled counts as a modified parent, so its value
            // is read only after it settles and triggers this update again; a null choice yields
            // default.
            if(ModifiedParents==0 && State!=NodeState.Valid) Value = _curNode == null ? default : _curNode.Get();
        }

        public static ASwitch<T> New<TS>(Prop<TS> parent, Func<TS, Prop<T>> mapper)
        {
            return new ASwitch<T>(parent, () => mapper(parent.Get()));
        }
    }
}
