/*
 * Eases a value toward each new value of a source node and writes the intermediate values into a
 * target node once per frame. Each class watches source changes through an AChange node and
 * registers Tick with Run, so Destroy must be called to unregister it. A change restarts the
 * transition from the value currently shown. Tick takes the fraction of the duration left, raised
 * to the fifth power, as the share of the gap still to cover, and snaps to the end value once the
 * time has passed. IsoSmootherF feeds SmootherF's output to a callback.
 */
using System;
using utils;
using core;
using core.x.prop;
using general;
using UnityEngine;
namespace core.smoother
{
	public class IsoSmootherF
	{
		private SmootherF _smoother;
		private AVar<float> _watcher = new AVar<float>(0f);
		private AVar<float> _tgtAlpha = new AVar<float>(0f);
		private ASink<float> _mapAlpha;

		public IsoSmootherF(Action<float> handler, float duration, Action<float> debugHandler = null)
		{
			// _tgtAlpha is the smoother's source and _watcher its eased output, which the sink
			// passes to handler; debugHandler instead receives the unsmoothed target values.
			_smoother = new SmootherF(_tgtAlpha, _watcher,duration);
			_mapAlpha = _watcher.MapAction(handler);
			if (debugHandler != null)
			{
				_tgtAlpha.MapAction(debugHandler);
			}
		}

		public void Destroy()
		{
			_watcher?.Destroy();
			_watcher = null;
			_smoother?.Destroy();
			_tgtAlpha?.Destroy();
			_mapAlpha?.Destroy();
		}
	}

	public class Smoother
	{
		private readonly Prop<int> _source;
		private readonly AVar<int> _target;
		private int _fromValue;
		private int _toValue;
		private double _targetTime;
		private readonly double _duration;
		private readonly AChange<int> _change;
		private readonly AChange<int> _changeInt;
		private int _currentValue;
		public bool Enabled => _enabled;
		private bool _enabled = true;

		public Smoother(Prop<int> source, AVar<int> target, double duration = 2.5)
		{
			_source = source;
			_target = target;
			// The target starts equal to the source, so nothing moves until the source changes.
			target.Set(source.Get());
			_fromValue = source.Get();
			_toValue = source.Get();
			_currentValue = source.Get();
			_targetTime = 0;
			_duration = duration;
			// Starting from _currentValue rather than the old _fromValue means a change in
			// mid-transition continues from what is displayed, without a jump.
			_change = source.OnChange((oldV, newV) =>
			{
				if (oldV != newV)
				{
					_fromValue = _currentValue;
					_toValue = newV;
					_targetTime = Time.time + _duration;
				}
			});

			Run.AddTick(Tick);
		}

		private void Tick()
		{
			if (!_enabled) return;

			var time = Time.time;
			// _targetTime starts at 0, so until a change arrives this branch runs and, with
			// current already equal to the end value, writes nothing.
			if (time > _targetTime)
			{
				if (_currentValue != _toValue)
				{
					_target.Set(_toValue);
					_currentValue = _toValue;
				}
			}
			else
			{
				// Example: from 0 to 100 over 2.5 s with 1.25 s left gives a = 0.5^5 = 0.03125, so
				// f = 100 - (int)3.125 = 97; the value moves fast at first and slows near the end.
				var a = Math.Pow((_targetTime - time) / _duration, 5f);
				var f = _toValue - (int) ((_toValue - _fromValue) * a);
				// The target is set only when the integer value changes, so dependents are not
				// touched on frames where it stays the same.
				if (f != _currentValue)
				{
					_target.Set(f);
					_currentValue = f;
				}
			}
		}

		public void Destroy()
		{
			_enabled = false;
			_change.Destroy();
			Run.RemoveTick(Tick);
		}

		/// <summary>
		/// Resumes from whatever the target holds now toward the current source value, over a full
		/// duration.
		/// </summary>
		public void Enable()
		{
			if (_enabled) return;

			_enabled = true;
			_fromValue = _target.Get();
			_toValue = _source.Get();
			_targetTime = Time.time + _duration;
		}

		/// <summary>
		/// Snaps the target to the pending end value; _currentValue is left as it was, and a later
		/// Enable restarts from the target's value.
		/// </summary>
		public void Disable()
		{
			_target.Set(_toValue);
			_targetTime = 0;
			_enabled = false;
		}
	}


	public class SmootherF
	{
		private Prop<float> _source;
		private AVar<float> _target;
		private float _fromValue;
		private float _toValue;
		private float _targetTime;
		private float _duration;
		private AChange<float> _change;
		private float _currentValue;
		public bool Enabled => _enabled;
		private bool _enabled = true;

		public SmootherF(Prop<float> source, AVar<float> target, float duration = 2.5f)
		{
			StartInit(source, target, duration);
		}

		public SmootherF(Prop<float> source, AVar<float> target, double duration = 2.5)
		{
			StartInit(source, target, (float) duration);
		}

		private void StartInit(Prop<float> source, AVar<float> target, float duration)
		{
			_source = source;
			_target = target;
			// Unlike Smoother, the target is not written here, so it keeps its own value until the
			// source first changes.
			_fromValue = source.Get();
			_toValue = source.Get();
			_currentValue = source.Get();
			_targetTime = 0;
			_duration = duration;
			_change = source.OnChange((oldV, newV) =>
			{
				// Changes of 1e-5 or less are ignored and do not restart the transition.
				if (!(Mathf.Abs(oldV - newV) > 1e-5f)) return;
				
				_fromValue = _currentValue;
				_toValue = newV;
				_targetTime = Time.time + _duration;
			});

			Run.AddTick(Tick);
		}

		private void Tick()
		{
			if (!_enabled) return;

			var time = Time.time;
			if (time > _targetTime)
			{
				if (_currentValue != _toValue)
				{
					_target.Set(_toValue);
					_currentValue = _toValue;
				}
			}
			else
			{
				var a = Mathf.Pow((_targetTime - time) / _duration, 5f);
				var f = _toValue - (_toValue - _fromValue) * a;
				if (Mathf.Abs(f - _currentValue) > 1e-5f)
				{
					_target.Set(f);
					_currentValue = f;
				}
			}
		}

		public void Destroy()
		{
			_enabled = false;
			_change.Destroy();
			Run.RemoveTick(Tick);
		}

		public void Enable()
		{
			if (_enabled) return;

			_enabled = true;
			_fromValue = _target.Get();
			_toValue = _source.Get();
			_targetTime = Time.time + _duration;
		}

		public void Disable()
		{
			_target.Set(_toValue);
			_targetTime = 0;
			_enabled = false;
		}
	}

	public class SmootherD
	{
		private Prop<double> _source;
		private AVar<double> _target;
		private double _fromValue;
		private double _toValue;
		private double _targetTime;
		private double _duration;
		private AChange<double> _change;
		private double _currentValue;
		public bool Enabled => _enabled;
		private bool _enabled = true;

		public SmootherD(Prop<double> source, AVar<double> target, double duration = 2.5)
		{
			StartInit(source, target, (float) duration);
		}

		private void StartInit(Prop<double> source, AVar<double> target, double duration)
		{
			_source = source;
			_target = target;
			_fromValue = source.Get();
			_toValue = source.Get();
			_currentValue = source.Get();
			_targetTime = 0;
			_duration = duration;
			_change = source.OnChange((oldV, newV) =>
			{
				// Uses the same 1e-5 change tolerance and fifth-power easing as SmootherF, in
				// double precision.
				if (Math.Abs(oldV - newV) > 1e-5f)
				{
					_fromValue = _currentValue;
					_toValue = newV;
					_targetTime = Time.time + _duration;
				}
			});

			Run.AddTick(Tick);
		}

		private void Tick()
		{
			if (!_enabled) return;

			var time = Time.time;
			if (time > _targetTime)
			{
				if (_currentValue != _toValue)
				{
					_target.Set(_toValue);
					_currentValue = _toValue;
				}
			}
			else
			{
				var a = Math.Pow((_targetTime - time) / _duration, 5);
				var f = _toValue - (_toValue - _fromValue) * a;
				if (Math.Abs(f - _currentValue) > 1e-5f)
				{
					_target.Set(f);
					_currentValue = f;
				}
			}
		}

		public void Destroy()
		{
			_enabled = false;
			_change.Destroy();
			Run.RemoveTick(Tick);
		}

		public void Enable()
		{
			if (_enabled) return;

			_enabled = true;
			_fromValue = _target.Get();
			_toValue = _source.Get();
			_targetTime = Time.time + _duration;
		}

		public void Disable()
		{
			_target.Set(_toValue);
			_targetTime = 0;
			_enabled = false;
		}
	}
}
