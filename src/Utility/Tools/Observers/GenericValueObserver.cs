/*
 * Keyed observer hub: each key maps to a chained delegate of subscriber callbacks and to its last
 * pushed value. Subscribe adds an observer once, replays the stored value for its key at once and
 * chains its callback. Push fires that key's callbacks, records the value, then raises
 * OnStatesChanged with the whole dictionary. After Dispose, Subscribe, UnSubscribe and the per-key
 * part of Push do nothing.
 */
namespace Utility.Tools.Observers {
    /// <summary>
    /// For each key that ManageEnum passes in, this stores the value from currentValues, or
    /// default(T2) when the key is absent, and an empty handler, so Push finds those keys and
    /// stores their values before anyone subscribes.
    /// </summary>
    public class MultiStateSubscription<T1, T2> : MultiTypeSubscription<T1, T2> where T1 : System.Enum {
        public MultiStateSubscription(System.Collections.Generic.Dictionary<T1, T2> currentValues) {
            Utilities.Util.ManageEnum<T1>(key => {
                currentValues.TryGetValue(key, out T2 value);
                _storedStates.Add(key, value);
                _eventDictionary.Add(key, _ => { });
            });
        }
    }

    public class MultiTypeSubscription<T1, T2> : IMultiStateSubscriptionEvent<T1, T2> {
        protected System.Collections.Generic.Dictionary<T1, System.Action<T2>> _eventDictionary
            = new System.Collections.Generic.Dictionary<T1, System.Action<T2>>();

        protected System.Collections.Generic.Dictionary<T1, T2> _storedStates
            = new System.Collections.Generic.Dictionary<T1, T2>();

        System.Collections.Generic.HashSet<IOnValueChanged<T1, T2>> _observers
            = new System.Collections.Generic.HashSet<IOnValueChanged<T1, T2>>();

        bool _disposed = false;

        public void Subscribe(IOnValueChanged<T1, T2> observer) {
            if (_disposed || observer == null) return;
            // HashSet.Add returns false for an observer already present, so a repeated Subscribe
            // neither replays the value nor chains the callback twice.
            if (_observers.Add(observer)) {
                if (_storedStates.ContainsKey(observer.Key)) {
                    observer.OnValueChanged(_storedStates[observer.Key]);
                }

                //if some already subscribed, just update
                if (_eventDictionary.ContainsKey(observer.Key)) {
                    _eventDictionary[observer.Key] += observer.OnValueChanged;
                }
                else {
                    _eventDictionary[observer.Key] = observer.OnValueChanged;
                }

                return;
            }
        }

        public void UnSubscribe(IOnValueChanged<T1, T2> observer) {
            if (_disposed || observer == null) return;
            if (_observers.Remove(observer)) {
                _eventDictionary[observer.Key] -= observer.OnValueChanged;
                return;
            }
        }

        public void Push(T1 key, T2 newValue) {
            // A key with no handler entry is neither delivered nor stored, so GetStateValue keeps
            // returning default for it, yet OnStatesChanged still fires.
            if (!_disposed && _eventDictionary.TryGetValue(key, out var action)) {
                action?.Invoke(newValue);
                _storedStates[key] = newValue;
            }
            OnStatesChanged?.Invoke(_storedStates);
        }

        public void Dispose() {
            _eventDictionary.Clear();
            _storedStates.Clear();
            _observers.Clear();
            

            _disposed = true;
        }

        public event System.Action<System.Collections.Generic.Dictionary<T1, T2>> OnStatesChanged;

        public T2 GetStateValue(T1 storedType) {
            if (_storedStates.TryGetValue(storedType, out T2 value)) {
                return value;
            }

            return default(T2);
        }
    }
}
