// Engine stand-in: UnityEngine's object model (Object with the engine's null rules, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject) and the component life cycle, written from the calls the
// game's scripts make. Unity is not on this machine; EngineLoop (EngineLoop.cs) drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = !IsAlive(a), bn = !IsAlive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);
        public static void Destroy(Object obj, float t) => EngineLoop.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        /// <summary>
        /// Any object below a root marks its whole root here, and silently; Unity applies
        /// DontDestroyOnLoad only to root GameObjects (or components on them) and logs a warning
        /// for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components)
                    if (c is T t && (c is not Behaviour b || b.enabled)) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfField = true;
        internal bool isPrefabAsset;
        internal bool dontDestroyOnLoad;
        /// <summary>
        /// Any string is accepted here; in Unity, setting a tag that is not defined in the project
        /// throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = components.Contains(typeof(RectTransform));
            var tf = rect ? new RectTransform() : new Transform();
            tf.gameObjectField = this;
            this.components.Add(tf);
            EngineLoop.Register(this);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal GameObject(string name, bool prefabAsset) : this(name)
        {
            isPrefabAsset = prefabAsset;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy =>
            !destroyed && activeSelfField && !isPrefabAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            var before = Lifecycle.ActiveBehaviours(this);
            activeSelfField = value;
            Lifecycle.AfterActivityChange(this, before);
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>Calls the named method on every script of this object, as the engine delivers messages
        /// (OnTriggerEnter, OnMouseUp, ...); the tests and the host raise physics and mouse callbacks through it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no script has is silently ignored in this stub, unlike Unity,
            // whose default options log an error when a message has no receiver.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Lifecycle.Send(mb, methodName, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is not RectTransform) ((Transform)components[0]).SwapFor(new RectTransform());
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (type.IsAbstract)
            {
                Debug.LogError($"Cannot add component of type {type.Name}: it is abstract.");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isPrefabAsset) return;
            if (!includeInactive && go.isPrefabAsset && !go.activeSelfField) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// includeInactive is ignored in this stub, so components on inactive objects up the chain
        /// are returned too; Unity skips inactive GameObjects unless includeInactive is true.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineLoop.SceneObjects())
                if (go.activeInHierarchy && (go.name == name || PathOf(go) == name.TrimStart('/')))
                    return go;
            return null;
        }

        private static string PathOf(GameObject go) =>
            go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name
        {
            get => gameObjectField != null ? gameObjectField.name : base.name;
            set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; }
        }

        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) Lifecycle.Activate(this);
                    else Lifecycle.Send(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Lifecycle.Find(GetType(), methodName).Invoke(this, null));

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);
        public void StopAllCoroutines() => EngineLoop.StopAll(this);

        /// <summary>
        /// Invoke runs as an ordinary coroutine here, so StopAllCoroutines, and deactivation
        /// through AfterActivityChange, cancel it; in Unity, StopAllCoroutines does not cancel an
        /// Invoke.
        /// </summary>
        public void Invoke(string methodName, float time) =>
            EngineLoop.StartCoroutine(this, InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Lifecycle.Find(GetType(), methodName)?.Invoke(this, null);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.Send(so, "Awake");
            Lifecycle.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>Calls the engine's messages (Awake, OnEnable, ...) on scripts, as the engine does, by name.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new();

        internal static MethodInfo Find(Type type, string method)
        {
            if (Cache.TryGetValue((type, method), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            Cache[(type, method)] = m;
            return m;
        }

        /// <summary>Calls the message if the script has it; an exception is logged and the frame goes on, as in the engine.</summary>
        internal static void Send(object target, string method, object arg = null)
        {
            var m = Find(target.GetType(), method);
            object[] args = null;
            if (m == null && arg != null)
            {
                m = FindWithArg(target.GetType(), method, arg.GetType());
                args = new[] { arg };
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator e && target is MonoBehaviour mb && method == "Start") EngineLoop.StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                EngineLoop.ReportException(ex.InnerException ?? ex);
            }
        }

        private static MethodInfo FindWithArg(Type type, string method, Type argType)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType))
                        return m;
            return null;
        }

        /// <summary>Awake (once) and OnEnable for a component on an active object.</summary>
        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled) Send(b, "OnEnable");
        }

        internal static List<Component> ActiveBehaviours(GameObject root)
        {
            var list = new List<Component>();
            Walk(root, go => { if (go.activeInHierarchy) list.AddRange(go.components); });
            return list;
        }

        internal static void Walk(GameObject go, Action<GameObject> act)
        {
            act(go);
            foreach (var child in go.transform.children.ToArray()) Walk(child.gameObject, act);
        }

        /// <summary>After an object's active state or parent changed: OnDisable for what went inactive, Awake/OnEnable for what came active.</summary>
        internal static void AfterActivityChange(GameObject root, List<Component> before)
        {
            var was = new HashSet<Component>(before);
            foreach (var c in before)
                if (!c.destroyed && !c.gameObject.activeInHierarchy)
                {
                    if (c is Behaviour b && b.enabled) Send(b, "OnDisable");
                    if (c is MonoBehaviour mb) EngineLoop.StopAll(mb);
                }
            var now = new List<Component>();
            Walk(root, go => { if (go.activeInHierarchy) now.AddRange(go.components); });
            foreach (var c in now)
                if (!was.Contains(c) && c.gameObject.activeInHierarchy) Activate(c);
        }
    }
}
