/*
 * Models the player's oxygen as a value between 0 and its default. It falls while outside and
 * refills while inside, and the filled fraction is reported whenever it moves. When it reaches 0
 * outside, OnDeath fires once and every later update is ignored.
 */
using System;
using UnityEngine;
using Utilities;

namespace Crust.Player
{
    /// <summary>
    /// responsible for oxi state
    /// oxygen depletes outdoor. Replenishes indoor.
    /// </summary>
    [System.Serializable]
    internal class OxiModule
    {
        [SerializeField]
        private float _defaultValue = 100;
        [SerializeField]
        private float _currentValue = 100;
        [Range(0, 2)]
        [SerializeField]
        private float _consumptionRate = 0.1f;
        [Range(0,10)]
        [SerializeField]
        private float _replenishRate = 0.5f;

        public event Action<float> OnValueTempChange;
        
        public event Action OnDeath;
        public bool _oxygenOut;
        /// <summary>
        /// -1 can never match a clamped value, so the first change is always reported.
        /// </summary>
        private float _prevCurrent = -1;

        public void Update(bool outside)
        {
            if(_oxygenOut)
                return;
            // Full and indoors: nothing to do, and no event is raised.
            if(!outside && _currentValue.Approx(_defaultValue))
                return;
            // The check runs before subtracting, so the tick that clamps to 0 is reported first
            // and death follows on the next call; with the defaults, 100 drains at 0.1 per second,
            // about 1000 seconds outside.
            if (outside && _currentValue.Approx(0f))
            {
                _oxygenOut = true;
                OnDeath?.Invoke();
                return;
            }

            if (outside)
            {
                _currentValue -= _consumptionRate * Time.deltaTime;
            }
            else
            {
                // At the default 0.5 per second, a full refill from 0 takes 200 seconds.
                _currentValue += _replenishRate * Time.deltaTime;
            }

            _currentValue = Mathf.Clamp(_currentValue, 0, _defaultValue);
            
            if(!_currentValue.Approx(_prevCurrent))
                OnValueTempChange?.Invoke(_currentValue / _defaultValue);

            _prevCurrent = _currentValue;
        }

        public void Validate()
        {
            
        }
    }
}
