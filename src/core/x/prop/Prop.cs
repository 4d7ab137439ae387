/*
 * Property node holding a readable Value; dependencies on other BaseProp nodes are added or
 * removed through the base class's parent links.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.x.prop
{
    public class Prop<T> : BaseProp
    {
        protected T Value;

        public T Get() => Value;

        public void DependOn(BaseProp parent)
            => AddParent(parent, true);

        public void Undepend(BaseProp parent)
            => RemoveParents(new List<BaseProp> { parent }, true);
    }
}
