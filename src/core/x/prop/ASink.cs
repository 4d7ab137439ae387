/*
 * Leaf node with no value of its own; it passes the parent's value to a handler each time the
 * parent's change reaches it.
 */
using System;

namespace core.x.prop
{
    public class ASink<T> : BaseProp
    {
        private readonly Action<T> _handler;
        private Prop<T> _parent;

        private ASink(Prop<T> parent, Action<T> handler)
        {
            _handler = handler;
            AddParent(parent);
            _parent = parent;
        }

        public static ASink<T> New(Prop<T> source, Action<T> handler)
        {
            return new ASink<T>(source, handler);
        }

        protected override void DoUpdate()
        {
            _handler(_parent.Get());
        }
    }
}
