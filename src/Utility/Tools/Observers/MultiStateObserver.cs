/*
 * Declares keyed subscription contracts: each observer exposes a Key and receives single new
 * values, while the event form also reports the whole key-to-value dictionary of states.
 */
using System;
using System.Collections.Generic;

namespace Utility.Tools.Observers
{
	public interface IMultiStateSubscription<T1, T2>
	{
		void Subscribe(IOnValueChanged<T1, T2> observer);
		void UnSubscribe(IOnValueChanged<T1, T2> observer);
	}

	public interface IOnValueChanged<out TKey, T2>
	{
		void OnValueChanged(T2 newAmount);
		TKey Key { get; }
	}
	public interface IMultiStateSubscriptionEvent<T1, T2> : IMultiStateSubscription<T1, T2>
	{
		event Action<Dictionary<T1, T2>> OnStatesChanged;
	}
}
