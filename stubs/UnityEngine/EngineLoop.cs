// Engine stand-in: the one frame driver. host/ and the tests call EngineLoop.Frame(dt) to run one engine frame:
// Start, FixedUpdate steps, Update, coroutines and UniTask continuations, LateUpdate, end-of-frame
// coroutines, then destruction and a pending scene load. Also Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> Objects = new();
        private static readonly List<Coroutine> Coroutines = new();
        private static readonly List<(Object obj, float at)> DestroyQueue = new();
        private static readonly List<Func<bool>> Waiters = new();
        private static bool _inFrame;

        /// <summary>Exceptions thrown by scripts during engine calls: logged and kept, and the frame goes on, as in the engine.</summary>
        public static readonly List<Exception> Exceptions = new();

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static IEnumerable<GameObject> SceneObjects() =>
            Objects.Where(o => !o.destroyed && !o.isPrefabAsset).ToArray();

        internal static void ReportException(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        /// <summary>Runs engine frames of dt seconds each.</summary>
        public static void Frames(int count, float dt = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float dt = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(dt);
            }
            return condition();
        }

        /// <summary>One engine frame of dt seconds of game time (before Time.timeScale).</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            _inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = dt;
                Time.unscaledTime += dt;
                // Unity caps Time.deltaTime at Time.maximumDeltaTime, a third of a second by
                // default, and lets game time fall behind. Here deltaTime is dt × timeScale for
                // any dt, and the fixed loop below runs every step that is due. For example,
                // Frame(1f) at the default fixedDeltaTime of 0.02 runs 50 FixedUpdate rounds.
                Time.deltaTime = dt * Time.timeScale;
                Time.time += Time.deltaTime;

                foreach (var mb in Behaviours())
                    if (!mb.started && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        Lifecycle.Send(mb, "Start");
                    }

                Time.inFixedStep = true;
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Send(mb, "FixedUpdate");
                    ResumeCoroutines(c => c.waitFixed);
                }
                Time.inFixedStep = false;

                foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Send(mb, "Update");
                ResumeCoroutines(c => !c.waitEndOfFrame && !c.waitFixed);
                RunWaiters();
                foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Send(mb, "LateUpdate");
                ResumeCoroutines(c => c.waitEndOfFrame);

                FlushDestroyed();
                SceneManagement.SceneManager.LoadPending();
                Input.EndFrame();
            }
            finally
            {
                _inFrame = false;
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Objects.ToArray())
                if (!go.destroyed && !go.isPrefabAsset && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        #region destruction

        internal static void QueueDestroy(Object obj, float delay = 0)
        {
            if (!Object.IsAlive(obj)) return;
            DestroyQueue.Add((obj, Time.time + delay));
            if (!_inFrame && delay <= 0 && obj is not GameObject && obj is not Component) DestroyNow(obj);
        }

        private static void FlushDestroyed()
        {
            var due = DestroyQueue.Where(d => d.at <= Time.time).ToList();
            foreach (var d in due)
            {
                DestroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Objects.RemoveAll(o => o.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Lifecycle.Walk(go, g => all.Add(g));
                    // As the engine does, every script of the hierarchy gets its callbacks before any of them is gone,
                    // all OnDisable calls before any OnDestroy.
                    var comps = all.SelectMany(g => g.components.Select(c => (c, g.activeInHierarchy))).ToList();
                    foreach (var (c, active) in comps)
                        if (active && !c.destroyed && c is Behaviour b && b.enabled) Lifecycle.Send(b, "OnDisable");
                    foreach (var (c, _) in comps) DestroyComponent(c, false, false);
                    foreach (var (c, _) in comps) c.destroyed = true;
                    foreach (var g in all) g.destroyed = true;
                    go.transform.parentField?.children.Remove(go.transform);
                    go.transform.parentField = null;
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c, c.gameObject.activeInHierarchy);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    Lifecycle.Send(obj, "OnDisable");
                    Lifecycle.Send(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c, bool active, bool mark = true)
        {
            if (c.destroyed) return;
            if (active && c is Behaviour b && b.enabled) Lifecycle.Send(b, "OnDisable");
            if (c is MonoBehaviour mb)
            {
                StopAll(mb);
                if (mb.awoken) Lifecycle.Send(mb, "OnDestroy");
            }
            if (mark) c.destroyed = true;
        }

        /// <summary>Destroys every root object that is not kept across scene loads (a scene load does this).</summary>
        internal static void DestroySceneObjects()
        {
            foreach (var go in SceneObjects().ToArray())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            Objects.RemoveAll(o => o.destroyed);
        }

        #endregion

        #region coroutines

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive GameObject and logs an error. This
        /// stub starts it anyway and runs it to its first yield. ResumeCoroutines then finishes it
        /// when its phase next comes up.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in Coroutines.Where(c => c.owner == owner && c.root == routine).ToArray()) c.Finish();
        }

        internal static void StopCoroutine(Coroutine co) => co?.Finish();

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in Coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) c.Finish();
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.done || !phase(co)) continue;
                if (!Object.IsAlive(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.Finish(); continue; }
                if (co.Ready()) Advance(co);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        private static void Advance(Coroutine co)
        {
            co.ClearWait();
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    ReportException(ex);
                    co.Finish();
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.Finish();
                    continue;
                }
                switch (top.Current)
                {
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        co.waitCustom = custom;
                        break;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.resumeAt = Time.time + w.seconds;
                        break;
                    case WaitForEndOfFrame:
                        co.waitEndOfFrame = true;
                        co.resumeFrame = Time.frameCount;
                        break;
                    case WaitForFixedUpdate:
                        co.waitFixed = true;
                        break;
                    case Coroutine other:
                        co.waitOn = other;
                        break;
                }
                co.resumeFrame = Math.Max(co.resumeFrame, co.waitEndOfFrame ? Time.frameCount : Time.frameCount + 1);
                return;
            }
        }

        #endregion

        #region awaiters

        /// <summary>Registers a check run once a frame after Update; it is dropped once it returns true (UniTask's player loop).</summary>
        internal static void AddWaiter(Func<bool> tick) => Waiters.Add(tick);

        private static void RunWaiters()
        {
            foreach (var w in Waiters.ToArray())
            {
                bool finished;
                try { finished = w(); }
                catch (Exception ex) { ReportException(ex); finished = true; }
                if (finished) Waiters.Remove(w);
            }
        }

        #endregion
    }

    public static class Time
    {
        internal static bool inFixedStep;
        private static float _deltaTime;

        /// <summary>
        /// Only deltaTime switches to fixedDeltaTime while inFixedStep is set, and time keeps the
        /// frame's value. Inside FixedUpdate, Unity's Time.time returns fixedTime instead.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : _deltaTime; internal set => _deltaTime = value; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        internal int resumeFrame;
        internal float resumeAt = float.NegativeInfinity;
        internal CustomYieldInstruction waitCustom;
        internal Coroutine waitOn;
        internal bool waitEndOfFrame, waitFixed;

        internal void Finish() => done = true;

        internal void ClearWait()
        {
            resumeAt = float.NegativeInfinity;
            waitCustom = null;
            waitOn = null;
            waitEndOfFrame = waitFixed = false;
        }

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame) return false;
            if (Time.time < resumeAt) return false;
            if (waitOn != null && !waitOn.done) return false;
            if (waitCustom != null && waitCustom.keepWaiting) return false;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        /// <summary>
        /// This counts the stub's unscaledTime, which moves only by the dt given to Frame, not by
        /// wall-clock time as realtimeSinceStartup does in Unity. A one-second wait therefore takes
        /// 60 frames at the default dt, however fast they run.
        /// </summary>
        public WaitForSecondsRealtime(float time) { _until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
}
