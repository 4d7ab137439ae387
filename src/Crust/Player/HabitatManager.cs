/*
 * Scene component that wires up the habitat's battery and fridge at startup. Awake exposes both
 * through static fields for other code and initializes them. It also hooks the battery's per-frame
 * drain into the runner's pausable update, so the battery only runs down while the game is not
 * paused. OnDestroy unhooks the update and disposes its own observers and the battery.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities.tools;
using System;
using general;
using Utility.Tools.Observers;
using Utilities.random;

namespace Crust.Player
{
    public class HabitatManager : MonoBehaviour
    {
        private const int CAPACITY_SECONDS = 259200;
        [SerializeField]
        private int _batterySeconds = CAPACITY_SECONDS;

        [SerializeField] 
        private FridgeModule _fridgeModule;
        [SerializeField] 
        private BatteryModule _battery;

        [Header("Links")] 
        [SerializeField] 
        private ScenarioManager _scenarioManager;
        //bat handler
        public static IBatteryState BatteryState; 
        //fridge handler
        public static FridgeModule   Fridge; 
        private bool _canCharge;

        public ValueObserverBase<int> TimeObserver { get; private set; } = new GenericValueObserver<int>();
        public ValueObserverBase<bool> SupplyObserver { get; private set; } = new GenericValueObserver<bool>();
        public ValueObserverBase<float> FillObserver { get; private set; } = new GenericValueObserver<float>();
        
        private float _oneSecondTimer = 1;
        private List<IDisposable> _disposers = new List<IDisposable>();

        public event Action<int> OnBatteryTimeChanged;
        
        
        private void Awake()
        {
            // Set before the modules are initialized; being static, it holds the battery of
            // whichever HabitatManager ran Awake last.
            BatteryState = _battery;
            _battery.Initialize(_scenarioManager);
            // Registered so that OnDestroy disposes the battery together with its subscriptions.
            _disposers.Add(_battery);
            
            
            Fridge = _fridgeModule;
            Fridge.Initialize();

            // Pausable update, so the drain stops whenever the runner is paused, for example while
            // the menu, help or endgame screen is open.
            Runner.Instance.OnUpdatePausable += UpdateManager;
        }

        private void UpdateManager()
        {
            _battery.Update();
        }

        private void OnDestroy()
        {
            // Unhooked before disposal so the runner no longer calls into the battery.
            Runner.Instance.OnUpdatePausable -= UpdateManager;
            DisposeAll();
            // Disposes its own observers and the battery, which unsubscribes from the scenario.
            _disposers.DisposeAll();
            _scenarioManager.ChargerModule.OnActivation -= SupplyObserver.SetValue;
        }

        private void DisposeAll()
        {
            TimeObserver.Dispose();
            SupplyObserver.Dispose();
            FillObserver.Dispose();
        }
    }
}
