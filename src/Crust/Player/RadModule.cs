/*
 * Accumulates radiation while the player is outside, up to a cap of 1000. Each outside tick casts
 * one ray per serialized offset from the player, opposite the light's forward direction. Every ray
 * that hits something counts as shielded, and the unblocked count plus an isotope bonus is the
 * exposure level. The squared exposure times the saturation gives the per-second flow, which is
 * reported to listeners and added to the stored value, less half when a portable charger is held.
 * Changes are sent as a 0..1 fraction, and reaching the cap raises death once.
 */
using System;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace Crust.Player
{
    [Serializable]
    public class RadModule : IPlayerLifeSupportModule, IDisposable
    {
        [Header("Controller Fields")]
        [SerializeField]
        private Transform _lightTransform;

        [SerializeField] private Vector3[] _radLineOffsets;

        [SerializeField, Range(0, 10)] private float _radSaturation = 0.1f;
        [SerializeField] private Transform _playerTransform;

        [Header("Values")]
        [SerializeField]
        private float _currentRadValue;

        [SerializeField] private float _currentExposureMult;
        [SerializeField] private float _currentRadTemperature;

        [Space]

        [SerializeField] private GeigerSoundPlayer _geiger;

        private const float MAX_RAD_VALUE = 1000;

        private RaycastHit _hit;
        private float _prevRadValue;
        private bool _irradiated;
        private bool _hasPortable;
        /// <summary>
        /// Last exposure count that was sent, so the event fires only on change; an initial count
        /// of 0 is never sent.
        /// </summary>
        private int _prevExposureMult;
        private bool _outside;
        public event Action<float> OnRadFlow;

        public event Action<float> OnValueTempChange;
        public event Action<int> OnExposureMultChange;
        private int _isoRad;

        public event Action OnDeath;
        public void Initialize()
        {
            OnExposureMultChange += _geiger.Intensity;
        }
        
        public void Update(bool outside)
        {
            // The side is stored on each change, so the zero flow is sent once on entrance.
            if (_outside != outside)
            {
                _outside = outside;
                //reset rad flow on entrance
                if (!outside)
                {
                    OnRadFlow?.Invoke(0);
                }
            }
            //skip and update outside
            if (!outside)
            {
                return;
            }
            
            var notBlocked = _radLineOffsets.Length;
            foreach (var offset in _radLineOffsets)
            {
                var playerPos = _playerTransform.position;
                //calc point to start ray
                var start = playerPos + offset;
                
                //calc ray
                var ray = new Ray(start, -_lightTransform.forward);
                
                //draw red line to radiation source
                Debug.DrawLine(ray.origin, ray.origin + ray.direction * 250, Color.red);
                //each blocked ray lowers the exposure of the player
                if (Physics.Raycast(ray, out _hit))
                {
                    notBlocked--;
                    Debug.DrawLine(ray.origin, _hit.point, Color.green);
                }
            }
            Debug.Log($"Exposure Mult: {notBlocked}, iso rad: {_isoRad}");
            // The bonus is added after the log, so the logged number counts rays only.
            notBlocked += _isoRad;
            //send if changed
            if (_prevExposureMult != notBlocked)
            {
                // The geiger and the power module's portable gain both receive this count.
                OnExposureMultChange?.Invoke(notBlocked);
                _prevExposureMult = notBlocked;
            }
            // Squared, so 3 unblocked rays give 9, and exposure climbs quickly as cover is lost.
            _currentExposureMult = notBlocked*notBlocked;
            
            
            //increase rad amount
            var radFlowSpeed = Time.deltaTime * _currentExposureMult * _radSaturation;
            OnRadFlow?.Invoke(radFlowSpeed); //flow of rad is used in power module
            
            //restore by charger
            var radIncreaseSpeed = radFlowSpeed - (Time.deltaTime * PortableRecConsumption(_currentExposureMult));

            
            
            // Example: with exposure 9 and saturation 0.1, the flow is 0.9 per second; a portable
            // charger takes 0.45, so the value rises by 0.45 per second.
            _currentRadValue += radIncreaseSpeed;
            
            _currentRadValue = Mathf.Clamp(_currentRadValue, 0, MAX_RAD_VALUE);

            //send gauges if value changed
            if (!_currentRadValue.Approx(_prevRadValue))
            {
                _currentRadTemperature = _currentRadValue / MAX_RAD_VALUE;
                OnValueTempChange?.Invoke(_currentRadTemperature);
            }
            _prevRadValue = _currentRadValue;

            //check for death, told once
            if (!_irradiated && _currentRadValue.Approx(MAX_RAD_VALUE))
            {
                OnDeath?.Invoke();
                _irradiated = true;
                return;
            }
        }

        private float PortableRecConsumption(float currentExposureMult)
        {
            return !_hasPortable ? 0 : currentExposureMult * _radSaturation / 2;
        }

        /// <summary>
        /// Removes a share of the cap, not of the current value: 0.4 removes 400, so 500 becomes
        /// 100 and 300 becomes 0. Listeners are notified whether or not the value changed.
        /// </summary>
        public void HealRad(float percentPortion, out float leftoverRad)
        {
            _currentRadValue = Mathf.Max(_currentRadValue - MAX_RAD_VALUE * percentPortion, 0);
            _currentRadTemperature = _currentRadValue / MAX_RAD_VALUE;
            OnValueTempChange?.Invoke(_currentRadTemperature);
            leftoverRad = _currentRadTemperature;
        }

        public void AddMobileCharger(bool b)
        {
            _hasPortable = b;
        }
        
        public void IsoRad(int i)
        {
            _isoRad = i;
        }

        /// <summary>
        /// Undoes the geiger subscription made in Initialize.
        /// </summary>
        public void Dispose()
        {
            OnExposureMultChange -= _geiger.Intensity;
        }
    }
}
