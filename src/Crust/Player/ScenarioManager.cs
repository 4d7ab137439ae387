/*
 * Drives scenario progress from the player's backpack contents and the day cycle. Inventory
 * updates turn item counts into found-item reveals, story messages, charger activation, the
 * player's mobile-charger flag and, once both charger and adapter are held, the construction node.
 * InstallRec consumes those items and reports whether the habitat charger is now fed. Sleep locks
 * input, pauses the runner and hands a per-day callback to the circulation module, which adjusts
 * the battery, provisions and radiation. Radiation flow from the player fills the charger's
 * reserve, and a death outside plays a delayed radiation endgame.
 */
using System;
using Crust.UI;
using UnityEngine;
using Utility.Lockers;
using Utility.Tools;
using Utilities;
using world.data;
using world.land.environment;
using Random = UnityEngine.Random;

namespace Crust.Player
{
    public class ScenarioManager : MonoBehaviour
    {
        [SerializeField] private player.PlayerController _playerController;
        [SerializeField] private RecChargerModule _chargerModule;
        [SerializeField] private DayCirculationModule _circulationModule;
        [SerializeField] private PlayerSceneManager _playerSceneManager;
        [SerializeField] private GameObject _isotopeRoot;
        [SerializeField] private GameObject _recConstructionNode;
        [SerializeField] private StorageInterObject _recStorage;
        [SerializeField] private Storyteller _storyteller;

        [Header("Foundings")]
        [SerializeField]
        private GameObject _foundRec;

        [SerializeField] private GameObject _foundRecPort;
        [SerializeField] private GameObject _foundAdapter;

        [Header("Endgame")]
        [SerializeField]
        private EndgameUI _endgameUi;

        /// <summary>
        /// Static copy of the serialized Storyteller, set after its Initialize in Awake and cleared
        /// in OnDestroy.
        /// </summary>
        public static Storyteller Storyteller;
        public static ScenarioManager Instance;

        public RecChargerModule ChargerModule => _chargerModule;

        /// <summary>
        /// Previous held state of each item, so reveals and messages only trigger when a count goes
        /// from zero to positive.
        /// </summary>
        private bool _hasRec;
        private bool _hasAdapter;
        private bool _hasRecPort;
        private bool _recInstalled;

        public event Action<bool> OnRecPortableObtained;
        public event Action<bool> OnRecChargingHabitat;

        private void Awake()
        {
            Instance = this;
            // The charger starts inactive; the backpack read right after this re-activates it if a
            // charger is already held.
            _chargerModule.Activate(false);
            //sub to inventory events
            UpdateItemsDict(_playerController.PlayerBackpack.resItems);
            _playerController.PlayerBackpack.events.OnItemsUpdateSub(UpdateItemsDict);

            //scriptables init processing
            _circulationModule.Initialize(HabitatManager.BatteryState, HabitatManager.Fridge);
            _circulationModule.OnRecFeedStatus += UpdateBatCharge;
            _circulationModule.ToggleIsotopes += ToggleIsotopes;
            _storyteller.Initialize();
            Storyteller = _storyteller;
            
            _circulationModule.OnEndgame += _endgameUi.Endgame;
        }

        private void UpdateBatCharge(bool obj)
        {
            Debug.Log($"Rec Charging Habitat: {obj.ColBool()}");
            OnRecChargingHabitat?.Invoke(obj);
        }

        /// <summary>
        /// Only item types present as keys are handled; an absent type leaves its flag and objects
        /// unchanged.
        /// </summary>
        private void UpdateItemsDict(System.Collections.Generic.Dictionary<world.data.ResMatType, int> obj)
        {
            //get amount of rec charger
            if (obj.TryGetValue(ResMatType.RecCharger, out var recAmount))
            {
                _chargerModule.Activate(recAmount > 0);
                //found rec charger text
                if (!_hasRec && recAmount > 0)
                {
                    _foundRec.SetActive(true);
                    Storyteller.Instance.DisplayMessage($"FLAG_Rec_Adapter");
                }

                _hasRec = recAmount > 0;

                // Checked after both charger and adapter updates, so whichever item arrives second
                // enables the node.
                ToggleRecConstructionNode();
            }

            //get amount of portable rec charger
            if (obj.TryGetValue(ResMatType.RecPortable, out var recPorAmount))
            {
                _playerSceneManager.AddMobileCharger(recPorAmount > 0);
                
                if (!_hasRecPort && recPorAmount > 0)
                {
                    _foundRecPort.SetActive(true);
                }

                _hasRecPort = recPorAmount > 0;
                // Raised on every update that contains the key, not only when the held state
                // changes.
                OnRecPortableObtained?.Invoke(recPorAmount > 0);
            }

            //get amount of adapter
            if (obj.TryGetValue(ResMatType.PowerAdapter, out var adapterAmount))
            {
                if (!_hasAdapter && adapterAmount > 0)
                {
                    _foundAdapter.SetActive(true);
                    Storyteller.Instance.DisplayMessage($"FLAG_Adapter");
                }

                _hasAdapter = adapterAmount > 0;
                ToggleRecConstructionNode();
            }
        }

        //install is action of consuming
        public void InstallRec()
        {
            if (_playerController.PlayerBackpack.resItems.TryGetValue(ResMatType.RecCharger, out var chargerCount))
            {
                _playerController.PlayerBackpack.RemoveItem(ResMatType.RecCharger, chargerCount);
            }

            if (_playerController.PlayerBackpack.resItems.TryGetValue(ResMatType.PowerAdapter, out var adapterCount))
            {
                _playerController.PlayerBackpack.RemoveItem(ResMatType.PowerAdapter, adapterCount);
            }

            _recInstalled = true;

            OnRecChargingHabitat?.Invoke(_recInstalled && _circulationModule.RecIsFed(_recStorage.StorageBackpack));
        }

        public void RadPowerGain(float pwr)
        {
            _chargerModule.AddPower(pwr);
        }

        private void OnDestroy()
        {
            _playerController.PlayerBackpack.events.OnItemsUpdateSub(UpdateItemsDict, false);
            //unsubscribe recharger
            _circulationModule.Dispose();
            _circulationModule.OnRecFeedStatus -= UpdateBatCharge;
            _circulationModule.ToggleIsotopes -= ToggleIsotopes;
            Storyteller.Dispose();
            Storyteller = null;
            
            _circulationModule.OnEndgame -= _endgameUi.Endgame;
        }

        public void Sleep()
        {
            // Locking and pausing come first, so player modules do not tick during the day change.
            Locker.LockAll();
            general.Runner.Instance.Pause();
            _circulationModule.Circulate(PerformDayChange); //day change circulation
        }

        private void PerformDayChange(bool chargePower)
        {
            if (!chargePower)
            {
                // 82800 seconds is 23 hours and 86400 is 24; the charged branch passes a full day
                // as a negative amount.
                HabitatManager.BatteryState.TakeSeconds(82800);
            }
            else
            {
                HabitatManager.BatteryState.TakeSeconds(-86400);
            }

            HabitatManager.Fridge.Provisions -= 1;

            // Example: 650 drops by 400 to 250, a fraction of 0.25 > 0.01, so one medicine is used
            // to remove a further 250, reaching 0.
            _playerSceneManager.HealRad(0.4f, out var radLevel);

            if (radLevel > 0.01f && HabitatManager.Fridge.Medicine > 0)
            {
                HabitatManager.Fridge.Medicine -= 1;
                _playerSceneManager.HealRad(0.25f, out _);
            }
        }

        [ContextMenu("Enable Isotopes root")]
        public void EnableIsotopes()
        {
            ToggleIsotopes(true);
        }

        void ToggleIsotopes(bool b)
        {
            _isotopeRoot.SetActive(b);
        }

        [ContextMenu("Isotope root")]
        public void ToggleRecConstructionNode()
        {
            //enable if has adapter and charger
            if (_hasAdapter && _hasRec)
            {
                _recConstructionNode.SetActive(true);
            }
        }

        public void DieOutside()
        {
            var source = new System.Threading.CancellationTokenSource();
            // An empty animation step used as a 3-second delay (0.25 × 12) before the radiation
            // endgame is shown.
            AniTool.AnimateAsync(0.25f * 12, f => {}, source.Token, 
                () =>
                {
                    _endgameUi.Endgame(DeathCause.TooMuchRad);
                });
        }
    }
}
