/*
 * Small helpers: serializable containers that JsonUtility can write, a holder that builds its
 * instance on demand, and one-shot dispose actions collected in a list. A Disposer clears its
 * action before running it, so disposing the same entry twice does nothing, and DisposeAll walks a
 * copy of the list before emptying it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.tools
{
    [Serializable]
    public class Pair<T1, T2>
    {
        public T1 a;
        public T2 b;

        public Pair(T1 a, T2 b)
        {
            this.a = a;
            this.b = b;
        }

        public string ToJson() => JsonUtility.ToJson(this);
        public override string ToString() => $"[{a}, {b}]";
    }

    /// <summary>
    /// JsonUtility cannot write a bare array, so arrays are saved wrapped in this object.
    /// </summary>
    [Serializable]
    public class WrapArray<T>
    {
        public T[] items;

        public WrapArray(List<T> items) => this.items = items.ToArray();
        public WrapArray(params T[] items) => this.items = items;

        public string ToJson() => JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Creates its instance on first access to I.
    /// </summary>
    public class InstanceMaker<T> where T : new()
    {
        private T _instance;
        /// <summary>
        /// A separate flag rather than a null check, so creation happens only once even when T is a
        /// value type, whose made and unmade states would otherwise look the same.
        /// </summary>
        private bool _made;

        public T I
        {
            get
            {
                if (!_made)
                {
                    _instance = new T();
                    _made = true;
                }
                return _instance;
            }
        }
    }

    /// <summary>
    /// Runs its action once, on the first Dispose.
    /// </summary>
    public class Disposer : IDisposable
    {
        private Action _onDispose;

        public Disposer(Action onDispose) => _onDispose = onDispose;

        public void Dispose()
        {
            var a = _onDispose;
            // Cleared before invoking, so a repeated or re-entrant Dispose finds null and does
            // nothing.
            _onDispose = null;
            a?.Invoke();
        }
    }

    public static class DisposerExt
    {
        public static void AddDisposer(this List<IDisposable> disposers, Action onDispose) => disposers.Add(new Disposer(onDispose));

        public static void DisposeAll(this List<IDisposable> disposers)
        {
            // Iterating a copy lets actions add to or remove from the list without breaking the
            // loop; null entries are skipped, and anything added meanwhile is cleared without
            // being disposed.
            foreach (var d in disposers.ToArray()) d?.Dispose();
            disposers.Clear();
        }

        public static T FromJson<T>(this string json) => JsonUtility.FromJson<T>(json);
    }
}
