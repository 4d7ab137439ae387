/*
 * Derived node whose value is recomputed from one to four source nodes whenever they settle. Each
 * Of overload captures its sources in a closure that reads their current values and registers all
 * of them as parents, so DoUpdate only has to call the closure. The constructors are private, so
 * instances come only from Of.
 */
using System;
using System.Collections.Generic;

namespace core.x.prop
{
    public class AFunc<T> : Prop<T>
    {
        private readonly Func<T> _mapper;

        private AFunc(Func<T> mapper, List<BaseProp> parents)
        {
            _mapper = mapper;
            AddParents(parents);
        }

        private AFunc(Func<T> mapper, BaseProp parent)
        {
            _mapper = mapper;
            AddParent(parent);
        }

        protected override void DoUpdate()
        {
            // For example, Ticker's countdown maps (now 1004, end 1010) to 6 whenever ServerClock
            // changes.
            Value = _mapper();
        }

        public static AFunc<T> Of<T1>(Prop<T1> src, Func<T1, T> mapper)
        {
            return new AFunc<T>(()
                => mapper(src.Get()), src);
        }

        public static AFunc<T> Of<T1, T2>(Prop<T1> src1, Prop<T2> src2, Func<T1, T2, T> mapper)
        {
            return new AFunc<T>(()
                => mapper(src1.Get(), src2.Get()), new List<BaseProp> {src1, src2});
        }

        public static AFunc<T> Of<T1, T2, T3>(Prop<T1> src1, Prop<T2> src2, Prop<T3> src3,
            Func<T1, T2, T3, T> mapper)
        {
            return new AFunc<T>(()
                    => mapper(src1.Get(), src2.Get(), src3.Get()),
                new List<BaseProp> {src1, src2, src3});
        }

        public static AFunc<T> Of<T1, T2, T3, T4>(Prop<T1> src1, Prop<T2> src2, Prop<T3> src3, Prop<T4> src4,
            Func<T1, T2, T3, T4, T> mapper)
        {
            return new AFunc<T>(()
                    => mapper(src1.Get(), src2.Get(), src3.Get(), src4.Get()),
                new List<BaseProp> {src1, src2, src3, src4});
        }
    }
}
