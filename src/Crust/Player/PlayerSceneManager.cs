/*
 * Wires the player's radiation, oxygen and power modules to the gauges, health checks, player
 * controls, airlock door and scenario events when the object wakes, and unwires them on destroy.
 * On each pausable runner tick, UpdateManager passes the current inside/outside flag to the three
 * modules, and their value-change events drive the gauges and the health module. Tool use and the
 * headlight add or remove power factors. Radiation exposure feeds both the power module's portable
 * gain and the scenario's charger. AirlockToggle flips the side unless the door is locked or
 * radiation forbids going out, and lambda subscriptions are released through a disposer list in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Utilities;
using Utilities.tools;
using Utility.Lockers;
using general;
using world.data;

namespace Crust.Player
{
    public class PlayerSceneManager : MonoBehaviour
    {
        [SerializeField] private player.PlayerController _playerController;
        /// <summary>
        /// Serialized starting side, and afterwards the single flag passed to every module each
        /// tick and pushed to the door switch.
        /// </summary>
        [SerializeField] private bool _outside;
        [SerializeField] private Light _playerHeadlight;

        [Header("Life support Modules")]
        [SerializeField]
        private PlayerGaugeModule _gaugeModule;

        [SerializeField] private RadModule _radModule;
        [SerializeField] private OxiModule _oxiModule;
        [SerializeField] private PowerModule _powerModule;

        [Header("Dress")]
        [SerializeField]
        private ClothModule _playerClothModule;

        [SerializeField] private world.Common.DoorSwitch _doorSwitch;

        [Header("Navmesh")]
        [SerializeField]
        private NavMeshSurface _navSurface;

        [SerializeField] private ScenarioManager _scenarioManager;

        /// <summary>
        /// Starts false, so the first toggle turns the light on and adds the LightCons drain.
        /// </summary>
        private bool _lightToggled;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is only valid while this object lives.
        /// </summary>
        public static PlayerSceneManager Instance { get; private set; }

        /// <summary>
        /// Holds the rad module and cleanup actions for lambda subscriptions; all of them are
        /// disposed as the last step of OnDestroy.
        /// </summary>
        private List<IDisposable> _disposers = new List<IDisposable>();
        private bool _lockAirlockControls;
        /// <summary>
        /// Set by a handler on the rad module's normalized value: above 0.65, i.e. more than 650 of
        /// the 1000 cap, leaving the habitat is refused.
        /// </summary>
        private bool _tooMuchRad;

        public PlayerHealthModule PlayerHealthModule { get; } = new PlayerHealthModule();

        /// <summary>
        /// Locks are released and the runner resumed before anything subscribes, so the pausable
        /// update loop runs for this scene.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            //RESUME LOCK - OPEN
            Locker.UnlockAll();
            Runner.Instance.Unpause();

            //INIT required modules for interactions
            _radModule.Initialize();
            // Initialize hooks the geiger to exposure changes; registering the module as a
            // disposer undoes that in OnDestroy.
            _disposers.Add(_radModule);

            //SUB GAME RUNNER UPDATE
            Runner.Instance.OnUpdatePausable += UpdateManager;
            
            //INIT Gauges to defaults
            _gaugeModule.SetDefaultValues();
            
            //SUB GAUGES
            _radModule.OnValueTempChange += _gaugeModule.UpdateRadGauge;
            _oxiModule.OnValueTempChange += _gaugeModule.UpdateOxiGauge;
            // Power must be initialized before its first Update, since that builds its rate table
            // and fills it to the default.
            _powerModule.Initialize();
            _powerModule.OnValueTempChange += _gaugeModule.UpdatePwrGauge;

            //SUB PLAYER CONTROLS
            _playerController.OnLightToggle += ToggleLight;
            _playerController.OnToolUse += UseTool;
            
            //SUB DOORCTRL AT AIRLOCK
            _doorSwitch.ForceOutside(_outside);
            // The door pushes suit-up and lock state here; while locked, AirlockToggle ignores
            // presses.
            _doorSwitch.OnDressUp += _playerClothModule.SuitUp;
            _doorSwitch.OnLockedState += LockAirlockControls;
            
            //debug block door
            Action<float> radHandler = f => { _tooMuchRad = f > 0.65f; };
            // Example: a value of 0.7 (700 of 1000) sets the flag and blocks the door from the
            // inside, while 0.6 clears it.
            _radModule.OnValueTempChange += radHandler;
            // The lambda is kept in a local so the same delegate instance can be removed later.
            _disposers.AddDisposer(() => { _radModule.OnValueTempChange -= radHandler; });

            //Geiger module gain
            _radModule.OnRadFlow += _scenarioManager.RadPowerGain;
            // Exposure changes set the power module's radiation saturation, which only takes a
            // non-zero value if a mobile charger is already flagged.
            _radModule.OnExposureMultChange += _powerModule.PortableGain;
            //dispose
            _disposers.AddDisposer(() => { _radModule.OnExposureMultChange -= _powerModule.PortableGain; });

            
            //SUBSCRIBE FATALITIES
            _radModule.OnValueTempChange += PlayerHealthModule.CheckHealthRad;
            _oxiModule.OnValueTempChange += PlayerHealthModule.CheckHealthOxi;
            _powerModule.OnValueTempChange += PlayerHealthModule.CheckHealthOxi;
            
            _scenarioManager.OnRecPortableObtained += _playerClothModule.EnableRecs;
            
            //dispose
            _disposers.AddDisposer(() =>
            {
                _scenarioManager.OnRecPortableObtained -= _playerClothModule.EnableRecs;
            });

            
            // A death runs both the controller's Die and the scenario's delayed radiation endgame.
            PlayerHealthModule.OnPlayerDeath += _playerController.Die;
            PlayerHealthModule.OnPlayerDeath += _scenarioManager.DieOutside;
        }
        
        /// <summary>
        /// Because active factors are a set, repeated start events for one tool type count once,
        /// and a single stop removes it.
        /// </summary>
        private void UseTool(PowerModule.PowerFactor toolType, bool inUse)
        {
            if (inUse)
            {
                _powerModule.AddFactor(toolType);
                return;
            }

            _powerModule.RemoveFactor(toolType);
        }

        /// <summary>
        /// Keeps the LightCons factor in step with the light, so the headlight drains power only
        /// while on.
        /// </summary>
        private void ToggleLight()
        {
            _lightToggled = !_lightToggled;
            Debug.Log($"Light toggle state: {_lightToggled}");
            if (_lightToggled)
            {
                _powerModule.AddFactor(PowerModule.PowerFactor.LightCons);
            }
            else
            {
                _powerModule.RemoveFactor(PowerModule.PowerFactor.LightCons);
            }

            _playerHeadlight.enabled = _lightToggled;
        }

        /// <summary>
        /// Order matters: the rad tick can raise an exposure change that sets the power module's
        /// saturation before power updates in the same tick.
        /// </summary>
        private void UpdateManager()
        {
            _radModule.Update(_outside);
            _oxiModule.Update(_outside);
            _powerModule.Update(_outside);
        }

        /// <summary>
        /// Inside with too much radiation, one of three random messages is shown instead, since int
        /// Random.Range(1, 4) yields 1, 2 or 3.
        /// </summary>
        public void AirlockToggle()
        {
            if (_lockAirlockControls)
            {
                return;
            }
            //if not outside and rad too high - display debug message
            if (!_outside && _tooMuchRad)
            {
                Storyteller.Instance.DisplayMessage($"Too_Much_Rad_{UnityEngine.Random.Range(1, 4)}");
                return;
            }
            // Modules see the new side on their next tick, where they swap factors or reset flows.
            _outside = !_outside;
            _doorSwitch.SwitchDoor(_outside);
        }

        private void LockAirlockControls(bool b)
        {
            _lockAirlockControls = b;
        }

        /// <summary>
        /// Removes the method-group subscriptions from Awake, then clears Instance and runs the
        /// disposers last.
        /// </summary>
        private void OnDestroy()
        {
            //UNSUBSCRIBE GAUGES
            _radModule.OnValueTempChange -= _gaugeModule.UpdateRadGauge;
            _oxiModule.OnValueTempChange -= _gaugeModule.UpdateOxiGauge;
            _powerModule.OnValueTempChange -= _gaugeModule.UpdatePwrGauge;
            
            //UNSUBSCRIBE DOORCTRL AT AIRLOCK
            _doorSwitch.OnDressUp -= _playerClothModule.SuitUp;
            
            //UNSUBSCRIBE GAME RUNNER UPDATE
            Runner.Instance.OnUpdatePausable -= UpdateManager;
            
            //UNSUB GEIGER MODULE GAIN
            _radModule.OnRadFlow -= _scenarioManager.RadPowerGain;
            
            //UNSUB FATALITIES
            _radModule.OnValueTempChange -= PlayerHealthModule.CheckHealthRad;
            _oxiModule.OnValueTempChange -= PlayerHealthModule.CheckHealthOxi;
            _powerModule.OnValueTempChange -= PlayerHealthModule.CheckHealthOxi;
            
            PlayerHealthModule.OnPlayerDeath -= _playerController.Die;
            
            Instance = null;
            _disposers.DisposeAll();
        }

        /// <summary>
        /// leftoverRad is the remaining radiation as a 0..1 fraction after healing.
        /// </summary>
        public void HealRad(float percentPortion, out float leftoverRad)
        {
            _radModule.HealRad(percentPortion, out leftoverRad);
        }

        /// <summary>
        /// Both modules need the flag: radiation uses it to offset accumulation, power to accept
        /// exposure gain.
        /// </summary>
        public void AddMobileCharger(bool b)
        {
            _radModule.AddMobileCharger(b);
            _powerModule.AddMobileCharger(b);
        }
        
        /// <summary>
        /// Extra exposure that is added to the unblocked ray count on the rad module's next outside
        /// tick.
        /// </summary>
        public void IsoRad(int i)
        {
            _radModule.IsoRad(i);
        }
    }
}
