using System;

namespace Utility.Tools
{
    /// <summary>
    /// Interface for events with subscriptions, which should be able to change value on call.
    /// Can be used with ProgressBars or Label gui elements and more.
    /// </summary>
    public interface ISubscription<in T> : IDisposable
    {
        /// <summary>
        /// Whenever event value is changed, fields using this event should be updated.
        /// </summary>
        /// <param name="newValue"></param>
        void OnChanged(T newValue);
    }
}
