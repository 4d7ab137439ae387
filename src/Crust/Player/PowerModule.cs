/*
 * Tracks a suit power value between zero and its default, changing it each tick by the summed
 * per-second rates of the active factors. Rates come from a serialized factor/rate table cached in
 * Initialize, which must run before Update. Crossing from inside to outside swaps base replenish
 * for base consumption plus radiation replenish, the latter scaled by an exposure saturation set
 * through PortableGain. Listeners get the value as a fraction of the default when it changes.
 * Reaching zero while outside latches a power-out state that stops all further updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;
using Utilities.tools;

namespace Crust.Player
{
    [Serializable]
    public class PowerModule
    {
        public enum PowerFactor
        {
            BaseConsumption,
            LightCons,
            SmallTool,
            LargeTool,
            RadReplenish,
            BaseReplenish,
        }

        [SerializeField] private float _defaultValue = 100f;

        [SerializeField] private float _currentValue = 100f;
        /// <summary>
        /// Starts below the clamped range so the first computed value is reported.
        /// </summary>
        private float _prevCurrent = -1f;

        private Dictionary<PowerFactor, float> _ratesDictionary = new Dictionary<PowerFactor, float>();
        private HashSet<PowerFactor> _activeFactors = new HashSet<PowerFactor>();

        [SerializeField] private Pair<PowerFactor, float>[] _powerFactors;

        public void Initialize()
        {
            //cache dictionary
            for (int i = 0; i < _powerFactors.Length; i++)
            {
                // Add throws if a factor appears twice in the table, and any factor that becomes
                // active without an entry makes the lookup in Update throw.
                _ratesDictionary.Add(_powerFactors[i].a, _powerFactors[i].b);
            }

            //init current value
            _currentValue = _defaultValue;

            //activate base replenish
            _activeFactors.Add(PowerFactor.BaseReplenish);
        }

        public bool _powerOut;
        /// <summary>
        /// Starts false (inside), which matches the BaseReplenish factor added in Initialize.
        /// </summary>
        private bool _nowOutside;
        private bool _hasMobileCharger;
        /// <summary>
        /// Exposure count from the rad module; stays 0 unless a mobile charger was flagged when the
        /// count last changed.
        /// </summary>
        private int _radSaturation;
        
        public event Action<float> OnValueTempChange;

        public void Update(bool outside)
        {
            if (_powerOut) //no reload
            {
                return;
            }
            // Returning here also skips the side check, so the factor swap is deferred until an
            // update actually runs.
            if (!outside && _currentValue.Approx(_defaultValue)) //if power is max and player is in - do nothing
            {
                return;
            }
            if (outside && _currentValue.Approx(0)) //power out check
            {
                _powerOut = true;
                return;
            }
            
            //we can assume that currentValue <= maxValue and currentValue >= 0

            //check if state changed
            if (_nowOutside != outside)
            {
                if (outside)
                {
                    _activeFactors.Remove(PowerFactor.BaseReplenish);
                    _activeFactors.Add(PowerFactor.BaseConsumption);
                    _activeFactors.Add(PowerFactor.RadReplenish);
                }
                else
                {
                    _activeFactors.Add(PowerFactor.BaseReplenish);
                    _activeFactors.Remove(PowerFactor.BaseConsumption);
                    _activeFactors.Remove(PowerFactor.RadReplenish);
                }

                _nowOutside = outside;
            }

            var changeSpeed = 0f;
            foreach (var powerFactor in _activeFactors)
            {
                if (powerFactor == PowerFactor.RadReplenish)
                {
                    // Example: a rate of 0.5 with saturation 3 adds 1.5 per second; with
                    // saturation 0 the factor contributes nothing.
                    changeSpeed += _ratesDictionary[powerFactor] * _radSaturation;
                    continue;
                }
                changeSpeed += _ratesDictionary[powerFactor];
            }
            // Example: a net rate of -2 over a 0.02 s frame lowers 100 to 99.96, and the result is
            // clamped to 0..default.
            _currentValue = Mathf.Clamp(_currentValue + changeSpeed * Time.deltaTime, 0, _defaultValue);
            if (!_currentValue.Approx(_prevCurrent))
            {
                // Reported as a fraction, e.g. 50 of a default of 100 sends 0.5.
                OnValueTempChange?.Invoke(_currentValue / _defaultValue);
            }
            _prevCurrent = _currentValue;

        }

        public void Validate()
        {

        }

        public void AddFactor(PowerFactor factor)
        {
            _activeFactors.Add(factor);
        }

        public void RemoveFactor(PowerFactor factor)
        {
            _activeFactors.Remove(factor);
        }

        public void AddMobileCharger(bool b)
        {
            _hasMobileCharger = b;
        }

        /// <summary>
        /// Only called when exposure changes, so a charger flagged after the last change leaves
        /// saturation at 0 until exposure changes again.
        /// </summary>
        public void PortableGain(int obj)
        {
            _radSaturation = _hasMobileCharger ? obj : 0;
            Debug.Log($"Portable Gain: {obj}, has charger: {_hasMobileCharger.ColBool()}, saturation: {_radSaturation}");
        }
    }
}
