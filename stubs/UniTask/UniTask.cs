// Engine stand-in: the parts of UniTask (Cysharp.Threading.Tasks) that the game's scripts use: async UniTask
// methods, NextFrame, WaitForSeconds with cancellation, Forget and GetCancellationTokenOnDestroy. Continuations resume inside the frame
// driver (EngineLoop.Frame), after Update, as the engine's player loop would run them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    public enum PlayerLoopTiming { Update, LateUpdate, FixedUpdate }

    /// <summary>The completion source behind a UniTask.</summary>
    public sealed class UniTaskPromise
    {
        private readonly List<Action> _continuations = new();
        private ExceptionDispatchInfo _error;
        public UniTaskStatus Status { get; private set; } = UniTaskStatus.Pending;

        public void TrySetResult() => Complete(UniTaskStatus.Succeeded, null);
        public void TrySetCanceled(CancellationToken token = default) =>
            Complete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(new OperationCanceledException(token)));

        public void TrySetException(Exception ex)
        {
            var status = ex is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted;
            // Nobody awaits a task started and left to run: its fault is reported, as UniTask reports unobserved ones.
            if (status == UniTaskStatus.Faulted && _continuations.Count == 0) EngineLoop.ReportException(ex);
            Complete(status, ExceptionDispatchInfo.Capture(ex));
        }

        private void Complete(UniTaskStatus status, ExceptionDispatchInfo error)
        {
            if (Status != UniTaskStatus.Pending) return;
            Status = status;
            _error = error;
            var list = _continuations.ToArray();
            _continuations.Clear();
            foreach (var k in list) k();
        }

        internal void OnCompleted(Action k)
        {
            if (Status != UniTaskStatus.Pending) k();
            else _continuations.Add(k);
        }

        internal void GetResult() => _error?.Throw();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _promise;

        public UniTask(UniTaskPromise promise) { _promise = promise; }

        public UniTaskStatus Status => _promise?.Status ?? UniTaskStatus.Succeeded;
        public Awaiter GetAwaiter() => new(_promise);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise _promise;
            public Awaiter(UniTaskPromise promise) { _promise = promise; }
            public bool IsCompleted => _promise == null || _promise.Status != UniTaskStatus.Pending;
            public void GetResult() => _promise?.GetResult();
            public void OnCompleted(Action continuation) => _promise.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => _promise.OnCompleted(continuation);
        }

        /// <summary>Completes when done() holds, checked once a frame from the frame after this call.</summary>
        private static UniTask Wait(Func<bool> done, CancellationToken token)
        {
            var p = new UniTaskPromise();
            if (token.IsCancellationRequested)
            {
                p.TrySetCanceled(token);
                return new UniTask(p);
            }
            int frame = Time.frameCount;
            EngineLoop.AddWaiter(() =>
            {
                if (token.IsCancellationRequested) p.TrySetCanceled(token);
                else if (Time.frameCount > frame && done()) p.TrySetResult();
                return p.Status != UniTaskStatus.Pending;
            });
            return new UniTask(p);
        }

        public static UniTask NextFrame(CancellationToken cancellationToken = default) => Wait(() => true, cancellationToken);

        /// <summary>
        /// delayTiming is ignored here, so the check always runs in the frame driver after Update.
        /// UniTask instead runs it in the player loop phase that the timing names.
        /// </summary>
        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            float start = ignoreTimeScale ? Time.unscaledTime : Time.time;
            return Wait(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) - start >= duration - 1e-5f, cancellationToken);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;

        public static AsyncUniTaskMethodBuilder Create() => new() { _promise = new UniTaskPromise() };
        public UniTask Task => new(_promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => _promise.TrySetResult();
        public void SetException(Exception exception) => _promise.TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine boxed = stateMachine;
            awaiter.OnCompleted(boxed.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine boxed = stateMachine;
            awaiter.UnsafeOnCompleted(boxed.MoveNext);
        }
    }

    /// <summary>
    /// Forget has an empty body here. A fault is reported by UniTaskPromise.TrySetException when
    /// nothing waits on the task. In UniTask, Forget itself attaches the reporting of faults to the
    /// task.
    /// </summary>
    public static class UniTaskExtensions
    {
        /// <summary>Runs the task on without awaiting it; a fault is reported when it happens.</summary>
        public static void Forget(this UniTask task) { }
    }

    public static class UniTaskCancellationExtensions
    {
        /// <summary>A token cancelled when the component's object is destroyed (UniTask adds a trigger component for it).</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            var trigger = component.GetComponent<AsyncDestroyTrigger>();
            if (!trigger) trigger = component.gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.CancellationToken;
        }
    }

    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        private readonly CancellationTokenSource _source = new();
        public CancellationToken CancellationToken => _source.Token;
        private void OnDestroy() => _source.Cancel();
    }
}
