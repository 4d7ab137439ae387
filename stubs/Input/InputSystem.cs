// Engine stand-in: the Input System's actions as the game's scripts use them: InputAction with started,
// performed and canceled events and CallbackContext.ReadValue<T>(), action maps, and the OnScreen stick.
// The device's part: InputSystem.Perform("map/action", value) and InputSystem.Cancel("map/action") raise
// every enabled action of that name, as a pressed key would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction action;
            internal object value;
            public InputActionPhase phase { get; internal set; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public InputAction Action => action;

            /// <summary>
            /// A value of another type is converted with Convert.ChangeType here, and a missing
            /// value gives default; the package's ReadValue instead throws when the requested type
            /// does not match the control's value type.
            /// </summary>
            public T ReadValue<T>() where T : struct => value is T t ? t : value == null ? default : (T)Convert.ChangeType(value, typeof(T));
        }

        private object _value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.Live.Add(this);
        }

        public void Disable()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
            InputSystem.Live.Remove(this);
        }

        public T ReadValue<T>() where T : struct => new CallbackContext { value = _value }.ReadValue<T>();

        internal void Perform(object value)
        {
            if (!enabled) return;
            _value = value;
            if (phase != InputActionPhase.Started && phase != InputActionPhase.Performed)
            {
                phase = InputActionPhase.Started;
                started?.Invoke(new CallbackContext { action = this, value = value, phase = phase });
            }
            phase = InputActionPhase.Performed;
            performed?.Invoke(new CallbackContext { action = this, value = value, phase = phase });
        }

        internal void Cancel()
        {
            if (!enabled) return;
            _value = null;
            phase = InputActionPhase.Canceled;
            canceled?.Invoke(new CallbackContext { action = this, phase = phase });
            phase = InputActionPhase.Waiting;
        }
    }

    public class InputActionMap : IDisposable
    {
        private readonly List<InputAction> _actions = new();

        public InputActionMap(string name) { this.name = name; }
        public string name { get; }
        public bool enabled => _actions.Any(a => a.enabled);
        public IReadOnlyList<InputAction> actions => _actions;

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var a = new InputAction(name, type) { actionMap = this };
            _actions.Add(a);
            return a;
        }

        public void Enable() { foreach (var a in _actions) a.Enable(); }
        public void Disable() { foreach (var a in _actions) a.Disable(); }
        public void Dispose() => Disable();
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new();
        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        public InputActionMap AddActionMap(string name)
        {
            var m = new InputActionMap(name);
            _maps.Add(m);
            return m;
        }

        public void Enable() { foreach (var m in _maps) m.Enable(); }
        public void Disable() { foreach (var m in _maps) m.Disable(); }
    }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        void Enable();
        void Disable();
    }

    public static class InputSystem
    {
        internal static readonly List<InputAction> Live = new();

        /// <summary>The device's part: performs every enabled action named "map/action" with the value.</summary>
        public static void Perform(string mapAndAction, object value = null)
        {
            foreach (var a in Matching(mapAndAction)) a.Perform(value ?? 1f);
        }

        /// <summary>The device's part: releases every enabled action named "map/action".</summary>
        public static void Cancel(string mapAndAction)
        {
            foreach (var a in Matching(mapAndAction)) a.Cancel();
        }

        private static InputAction[] Matching(string mapAndAction) =>
            Live.Where(a => $"{a.actionMap?.name}/{a.name}" == mapAndAction).ToArray();
    }
}

namespace UnityEngine.InputSystem.OnScreen
{
    public class OnScreenControl : MonoBehaviour { }

    /// <summary>
    /// An empty component here; the package's stick moves with the pointer and feeds its position
    /// to a bound control.
    /// </summary>
    public class OnScreenStick : OnScreenControl { }
}
