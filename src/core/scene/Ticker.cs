/*
 * Keeps a shared clock node in step with wall time and derives countdowns from it. InitTicker must
 * run once first: its handler, which SceneTick fires each frame, adds the frame delta to
 * TimeSinceStart and sets ServerClock only when the truncated time changes, so dependent nodes
 * recompute only then.
 */
using System;
using System.Collections.Generic;
using core.x.prop;
using Utilities;
using UnityEngine;
using utils;

namespace core.scene
{
	public static class Ticker
	{
		private static int _timeCache;
		public static event Action OnTick = () => { };
		public static readonly AVar<int> ServerClock = new AVar<int>((int)UnixTime.Microtime(true));
		/// <summary>
		/// Cache keyed by object: a later GetTimer call with the same object returns the first
		/// timer and ignores the tsEnd and flag it is given.
		/// </summary>
		private static Dictionary<object, Prop<int>> _timers = new Dictionary<object, Prop<int>>();
		public static double TimeSinceStart { get; private set; }
		public static void SceneTick()
		{
			OnTick();
		}
		
		public static Prop<int> CreateCountdown(int seconds=10)
		{
			var tsEnd = new AVar<int>(ServerClock.Get() + seconds);
			
			return AFunc<int>.Of(ServerClock, tsEnd, (now, end) =>
			{
				if (now <= end) return end - now;
				else return 0;
			});
		}

		public static Prop<int> GetTimer(object obj, AVar<int> tsEnd, bool enableNegativeSeconds=false)
		{
			if (_timers.GetOrNull(obj) != null) return _timers[obj];
     
			_timers[obj] = enableNegativeSeconds?
				AFunc<int>.Of(ServerClock, tsEnd, (now, end) => end - now)
				: AFunc<int>.Of(ServerClock, tsEnd, (now, end) =>
				 {
					 if (now <= end) return end - now;
					 else return 0;
				 });
			return _timers[obj];
		}


		public static void InitTicker()
		{
			OnTick += () =>
			{
				TimeSinceStart += Time.deltaTime;

				var currentTime = (int)UnixTime.Microtime(true);
				if (currentTime != _timeCache)
				{
					ServerClock.Set(currentTime);
					_timeCache = currentTime;
				}
			};
			Debug.Log($"Ticker Inited");
		}
	}
}
