/*
 * Node whose value is a list of the current values of its element nodes, rebuilt whenever any
 * element or watched node changes.
 */
using System.Collections.Generic;

namespace core.x.prop
{
    public class AList<T> : Prop<List<T>>
    {
        private List<Prop<T>> _valueHolders = new List<Prop<T>>();

        private AList(List<Prop<T>> parents)
        {
            Value = new List<T>();
            // The node is queued at construction, so the first Tick fills the list even when every
            // element has already settled.
            foreach (var el in parents) Add(el);
            AddToModified(this);
        }

        public void Add(Prop<T> element)
        {
            _valueHolders.Add(element);
            AddParent(element);
        }

        public void Remove(Prop<T> element)
        {
            _valueHolders.Remove(element);
            RemoveParents(new List<BaseProp> {element});
        }

        /// <summary>
        /// A watched node triggers a rebuild but adds no entry to the list.
        /// </summary>
        public void Watch(BaseProp prop)
        {
            AddParent(prop);
        }

        public void Unwatch(BaseProp prop)
        {
            RemoveParents(new List<BaseProp> {prop});
        }

        protected override void DoUpdate()
        {
            // The same List instance is cleared and refilled, so a reference obtained from Get
            // shows later contents.
            Value.Clear();
            Value.Capacity = _valueHolders.Count;
            foreach (var el in _valueHolders)
            {
                Value.Add(el.Get());
            }
        }

        public static AList<T> Of(List<Prop<T>> parents)
        {
            if (parents == null) return new AList<T>(new List<Prop<T>>());
            return new AList<T>(parents);
        }
    }
}
