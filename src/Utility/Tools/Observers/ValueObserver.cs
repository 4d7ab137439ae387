/*
 * Single-value observable: Subscribe registers an observer once, calls it at once with the current
 * value and adds its OnChanged to the OnValueChanged event, so SetValue reaches every subscriber.
 * Dispose detaches all tracked observers and makes later Subscribe and Unsubscribe calls do
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace Utility.Tools.Observers {
    public abstract class ValueObserverBase<T> : ISubscribable<T> {
        private HashSet<ISubscription<T>> _observers = new HashSet<ISubscription<T>>();
        protected T _currentValue;
        private bool _disposed;

        public event Action<T> OnValueChanged;

        public void Subscribe(ISubscription<T> observer) {
            if (_disposed || observer == null) return;
            if (_observers.Add(observer)) {
                observer.OnChanged(_currentValue);
                OnValueChanged += observer.OnChanged;
            }

            return;
        }

        public void Unsubscribe(ISubscription<T> observer) {
            if (_disposed || observer == null) return;
            if (_observers.Remove(observer)) {
                OnValueChanged -= observer.OnChanged;
            }

            return;
        }

        /// <summary>
        /// There is no dispose or equality check here: the value is stored and announced even when
        /// unchanged, and handlers added straight to the event still fire after Dispose.
        /// </summary>
        public void SetValue(T newValue) {
            _currentValue = newValue;
            OnValueChanged?.Invoke(_currentValue);
        }

        public void Dispose() {
            if (_disposed)
                return;

            foreach (ISubscription<T> subscriber in _observers) {
                OnValueChanged -= subscriber.OnChanged;
            }

            _observers.Clear();
            _disposed = true;
        }
    }

    public class GenericValueObserver<T> : ValueObserverBase<T> {
    }
}
