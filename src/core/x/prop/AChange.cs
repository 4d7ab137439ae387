/*
 * Node that calls a handler with its stored previous value and the parent's new value each time it
 * updates, then stores the new value, so callers get old and new pairs without tracking history
 * themselves.
 */
using System;

namespace core.x.prop
{
    public class AChange<T> : Prop<T>
    {

        private readonly Prop<T> _parent;
        private readonly Action<T, T> _handler;

        public AChange(Prop<T> parent, Action<T, T> handler)
        {
            AddParent(parent);
            _parent = parent;
            _handler = handler;
        }

        public static AChange<T> New(Prop<T> source, Action<T, T> handler)
        {
            return new AChange<T>(source, handler);
        }

        protected override void DoUpdate()
        {
            var next = _parent.Get();
            _handler(Value, next);
            Value = next;
        }
    }
}
