using System;

namespace Utility.Tools
{
    /// <summary>
    /// Interface for objects that can have a subscirption.
    /// Generally the OnChanged action will be called from the IsSubscribable value.
    /// </summary>
    public interface ISubscribable<out T>
    {
        /// <summary>
        /// Whenever the subscribable value is updated
        /// </summary>
        event Action<T> OnValueChanged;

        /// <summary>
        /// Subscribes to the Subscribable value
        /// </summary>
        void Subscribe(ISubscription<T> observer);

        /// <summary>
        /// Removes a subscription
        /// </summary>
        void Unsubscribe(ISubscription<T> observer);
    }
}
