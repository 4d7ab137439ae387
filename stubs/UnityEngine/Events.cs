// Engine stand-in: UnityEngine.Events (UnityAction and UnityEvent with runtime listeners, and the persistent calls a
// prefab view gives it: a component of the prefab and a method name, kept through Instantiate onto the clone's component).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners = new();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new();

        [Serializable]
        private class PersistentCall
        {
            public Object m_Target;
            public string m_TargetAssemblyTypeName;
            public string m_MethodName;
        }

        protected void Add(Delegate d) => _listeners.Add(d);
        protected void Remove(Delegate d) => _listeners.Remove(d);
        protected Delegate[] Listeners => _listeners.ToArray();
        /// <summary>Removes the runtime listeners; the persistent calls stay, as in the engine.</summary>
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>The persistent calls, which the engine invokes before the runtime listeners; each takes no argument.</summary>
        protected void InvokePersistent()
        {
            foreach (var call in m_PersistentCalls)
            {
                var target = call.m_Target is Component c ? c.GetComponent(PrefabView.FindType(call.m_TargetAssemblyTypeName)) : call.m_Target;
                target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    .Invoke(target, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction l in Listeners) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (UnityAction<T0> l in Listeners) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(); foreach (UnityAction<T0, T1> l in Listeners) l(arg0, arg1); }
    }
}
