/*
 * Extension helpers for reactive Prop values: mapping, sinks, change handlers and switching wrap
 * the AFunc, ASink, AChange and ASwitch factories. The rest cover shared boolean props,
 * read-then-set arithmetic on AVar, delegate add and remove, and array search.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace core.x.prop
{
    public static class Ext
    {
        public static Prop<T> Map<T, T1>(this Prop<T1> src, Func<T1, T> mapper) =>
            AFunc<T>.Of(src, mapper);

        public static ASink<T> MapAction<T>(this Prop<T> src, Action<T> handler) =>
            ASink<T>.New(src, handler);


        public static AChange<T> OnChange<T>(this Prop<T> src, Action<T,T> handler) =>
            AChange<T>.New(src, handler);

        public static Prop<T> MapAuto<T, TS>(this Prop<TS> parent, Func<TS, Prop<T>> mapper) =>
            ASwitch<T>.New(parent, mapper);


        /// <summary>
        /// Shared constant props; Bool returns one of these two instances instead of creating a new
        /// prop.
        /// </summary>
        public static Prop<bool> True = new AVar<bool>(true);
        public static Prop<bool> False = new AVar<bool>(false);
        public static Prop<bool> Not(this Prop<bool> src) => src.Map(v => !v);
        public static Prop<bool> Yes(this Prop<bool> src) => src.Map(v => v);
        public static Prop<bool> Bool(bool value) => value ? True : False;

        public static void Inc(this AVar<int> srcVar, int inc = 1) => srcVar.Set(srcVar.Get() + inc);
        public static void Inc(this AVar<float> srcVar, float inc = 1) => srcVar.Set(srcVar.Get() + inc);

        public static void Dec(this AVar<int> srcVar, int dec = 1) => srcVar.Set(srcVar.Get() - dec);

        /// <summary>
        /// Floors at min: a value of 2 with dec 5 and min 0 becomes 0, not -3.
        /// </summary>
        public static void DecMin(this AVar<int> srcVar, int dec = 1, int min = 0) =>
            srcVar.Set(Math.Max(min, srcVar.Get() - dec));

        //Inc value but keep it Max
        public static void IncMax(this AVar<int> srcVar, int max, int inc = 1) =>
            srcVar.Set(Mathf.Clamp(srcVar.Get() + inc, int.MinValue, max));

        /// <summary>
        /// Delegates are immutable, so the caller must assign the returned combination; passing
        /// false for sub removes subHandler.
        /// </summary>
        public static Action<T> OnSub<T>(this Action<T> handler, Action<T> subHandler,
            bool sub) =>
            sub ? handler + subHandler : handler - subHandler;

        /// <summary>
        /// Compares with Equals in order; an empty array returns false at once.
        /// </summary>
        public static bool Contains<T>(this T[] array, T element)
        {
            if (array.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Equals(element))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
