/*
 * Tracks the habitat battery as a count of seconds and publishes that count through observers. The
 * count is capped at three days' worth. Initialize must run first: it ties charge availability to
 * the scenario's charger and forwards the scenario's rec-charging signal into SupplyObserver.
 * Update is driven each frame by its owner and drains one second per elapsed second, while Charge
 * and TakeSeconds move the count up or down, each clamped between zero and capacity. Dispose
 * releases the observers and every subscription made in Initialize.
 */
using System;
using System.Collections.Generic;
using Crust.Player;
using UnityEngine;
using Utility.Tools.Observers;
using Utilities.tools;

namespace Crust.Player
{
    [System.Serializable]
    public class BatteryModule: IBatteryState, IDisposable
    {
        /// <summary>
        /// 259200 seconds is 72 hours.
        /// </summary>
        private const int CAPACITY_SECONDS = 259200;
        [SerializeField]
        private int _batterySeconds = CAPACITY_SECONDS;
        private bool _canCharge;
        private ScenarioManager _scenarioManager;
        private float _oneSecondTimer;

        public ValueObserverBase<int> TimeObserver { get; private set; } = new GenericValueObserver<int>();
        public ValueObserverBase<bool> SupplyObserver { get; private set; } = new GenericValueObserver<bool>();
        public ValueObserverBase<float> FillObserver { get; private set; } = new GenericValueObserver<float>();
        private List<IDisposable> _disposers = new List<IDisposable>();

        public void Initialize(ScenarioManager scenarioManager)
        {
            _scenarioManager = scenarioManager;
            CanCharge = _scenarioManager.ChargerModule.IsActive;
            Action<bool> handler = (b) => CanCharge = b;
            _scenarioManager.ChargerModule.OnActivation += handler;
            // Each subscription gets a matching disposer so Dispose can unhook it; the lambda is
            // kept in handler so the same delegate instance is removed.
            _disposers.AddDisposer(() => _scenarioManager.ChargerModule.OnActivation -= handler);
            _scenarioManager.OnRecChargingHabitat += SupplyObserver.SetValue;
            
            _disposers.AddDisposer(() => _scenarioManager.OnRecChargingHabitat -= SupplyObserver.SetValue);
        }

        public void Charge()
        {
            // Converts the power taken from the charger into battery seconds through AddPower.
            AddPower(_scenarioManager.ChargerModule.TakePowerAndReset());
        }

        private void AddPower(float chargeAmt)
        {
            // Each 100 units of charge add 72000 seconds (20 hours); e.g. chargeAmt 50 adds 36000,
            // and starting from 240000 the sum of 276000 is clamped to 259200.
            _batterySeconds = Mathf.Clamp(_batterySeconds + Mathf.RoundToInt(72000f * chargeAmt / 100f), 0, CAPACITY_SECONDS);
            TimeObserver.SetValue(_batterySeconds);
            FillObserver.SetValue(GetFill());
        }


        public bool CanCharge
        {
            get => _canCharge;
            set
            {
                _canCharge = value;
                // Listeners hear every assignment, even when the value is unchanged.
                OnCanCharge?.Invoke(_canCharge);
            }
        }

        public event Action<bool> OnCanCharge;
        public int SecondsLeft => _batterySeconds;

        public void TakeSeconds(int i)
        {
            _batterySeconds = Mathf.Clamp(_batterySeconds - i, 0, CAPACITY_SECONDS);
            TimeObserver.SetValue(_batterySeconds);
        }

        public void Dispose()
        {
            TimeObserver.Dispose();
            SupplyObserver.Dispose();
            FillObserver.Dispose();
            _disposers.DisposeAll();
        }

        /// <summary>
        /// Fraction of capacity remaining, from 0 to 1; e.g. 129600 seconds gives 0.5.
        /// </summary>
        private float GetFill() => (float)_batterySeconds / CAPACITY_SECONDS;

        public void Update()
        {
            // The timer starts at 0, so the first call already takes a second. After that, one
            // second is taken each time a full second of frame time has passed. Nothing happens
            // once the battery is at 0.
            _oneSecondTimer -= Time.deltaTime;
            if (_oneSecondTimer < 0 && _batterySeconds > 0)
            {
                _oneSecondTimer = 1;
                _batterySeconds--;
                FillObserver.SetValue(GetFill());
                TimeObserver.SetValue(_batterySeconds);
            }
        }
    }
}
