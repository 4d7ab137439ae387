/*
 * Buffers power gained from radiation into a reserve that is scaled by a gain multiplier and
 * capped at 100, but only while the charger is active. The rounded reserve is mirrored on a UI
 * power switch. Activate shows or hides the switch and raises OnActivation, and TakePowerAndReset
 * hands over the whole reserve and zeroes it.
 */
using System;
using UnityEngine;

namespace Crust.Player
{
    [Serializable]
    public class RecChargerModule
    {
        [Range(0, 1)]
        [SerializeField] private float _powerGainMult = 1;
        [SerializeField] private ui.gameInterface.powSwitch.PowerSwitch _recPowerSwitch;

        private GameObject _powerSwitchGo;
        private bool _isActive;
        private float _powerReserve;
        private const int POWER_CAPACITY = 100;

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                OnActivation?.Invoke(_isActive);
            }
        }

        public event Action<bool> OnActivation;

        public GameObject PowerSwitchGo => _powerSwitchGo ??= _recPowerSwitch.gameObject;

        public void Activate(bool b)
        {
            PowerSwitchGo.SetActive(b);
            IsActive = b;
            // Adding zero only refreshes the switch; on deactivation it returns early, so the
            // display is left as it was.
            AddPower(0);
        }

        public void AddPower(float pwr)
        {
            if (!IsActive)
            {
                return;
            }

            // Example: a multiplier of 0.5 with 10 gained adds 5; anything above 100 is discarded.
            _powerReserve += pwr * _powerGainMult;
            _powerReserve = Mathf.Clamp(_powerReserve, 0, POWER_CAPACITY);
            _recPowerSwitch.SetValues((Mathf.RoundToInt(_powerReserve), POWER_CAPACITY), IsActive);
        }

        public float TakePowerAndReset()
        {
            var powVal = _powerReserve;
            _powerReserve = 0;
            // Refreshes the display to zero, but only while active.
            AddPower(0);
            return powVal;
        }
    }
}
