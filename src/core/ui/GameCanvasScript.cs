/*
 * Builds and routes the in-game canvas UI. GameCanvasScript sets up the footer, pin-point trackers
 * and notices on Awake, runs the legacy tile UI only when its popup exists, and once LateInit
 * supplies the player backpack it opens header panels for interactable objects.
 * UiHeaderNodeBase.Create picks a header subclass from the object's interaction type; Instantiate
 * builds its concrete panel, registers it in a static list that HideAll walks, and removes it when
 * the panel's destroy event fires. InterNodeInstancer replaces the interaction pin point at frame
 * end, aiming it at the first object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using general;
using general.managers;
using general.managers.prefabs;
using logic;
using TMPro;
using ui.crafting;
using ui.gameInterface;
using ui.gameInterface.inventory;
using ui.trackers;
using UnityEngine;
using Utilities;
using world.building.ui;
using world.data;
using world.land.environment;
using world.land.environment.enums;


namespace core.ui
{
    public class GameCanvasScript : MonoBehaviour
    {
        [SerializeField] private Transform trackerCanvas;
        [SerializeField] private Transform uiCanvas;
        [SerializeField] private Transform noticeCanvas;
        [HideInInspector] public Camera cam;
        private legacy.GameCanvasLegacy _gameCanvasLegacy;
        private bool _legacyUi;
        private Transform _tf;
        private float _doubleClickTs1;
        /// <summary>
        /// Set on every Awake, so the most recently awakened canvas is the one other code reaches.
        /// </summary>
        public static GameCanvasScript instance;
        private InterNodeInstancer _interNodeInstancer;
        private PlayerFooterUi _footer;
        private PlayerFooterUi Footer => _footer;
        private PlayerBackpack _playerBackPack;
        private modules.BuildUiElements _buildUiElements;
        public modules.BuildUiElements buildUi => _buildUiElements;

        /// <summary>
        /// Forwards to the legacy canvas, so it reads and writes the legacy state even when the
        /// legacy UI is not running.
        /// </summary>
        public bool tilePopupShown
        {
            get => _gameCanvasLegacy.tilePopupShown;
            set => _gameCanvasLegacy.tilePopupShown = value;
        }

        public legacy.GameCanvasLegacy gameCanvasLegacy => _gameCanvasLegacy;

        public Transform UiCanvas => uiCanvas;

        private void Awake()
        {
            instance = this;
            Debug.Log($"Game Canvas Instance: {instance}");
            _gameCanvasLegacy = new legacy.GameCanvasLegacy(transform);
            // Takes whichever camera FindObjectOfType returns first, which need not be the main
            // camera.
            cam = FindObjectOfType<Camera>();
            _tf = transform;
            _footer = new PlayerFooterUi(uiCanvas.FindTransform("Footer"));
            _interNodeInstancer = new InterNodeInstancer(trackerCanvas);
            Notice.SetGameCanvas(noticeCanvas);
        }

        /// <summary>
        /// The legacy tile and habitat UI runs only on a canvas that holds its popup.
        /// </summary>
        private void Start()
        {
            // The transform converts to true only when FindTransform returns a live object.
            _legacyUi = _tf.FindTransform("Tile_Popup_Menu");
            // LegacyInit runs only here at Start, so a popup added later is never picked up.
            if (_legacyUi) _gameCanvasLegacy.LegacyInit();
        }

        private void Update()
        {
            // The per-frame legacy update is skipped entirely when the popup was absent at Start.
            if (_legacyUi) _gameCanvasLegacy.LegacyUpdate();
        }

        public void LateInit(VirtualBackpackBase vbp)
        {
            // The backpack UI is created once and reused; later LateInit calls rebind it to the
            // new backpack, though a new BuildUiElements is made each time.
            if (!_playerBackPack)
            {
                _playerBackPack = Instantiate(PrefabManager.I.backpackUi, uiCanvas.position,
                    uiCanvas.rotation, uiCanvas);
            }

            // Rebinding happens on every call, so LateInit can switch the backpack shown.
            _playerBackPack.SetBackPack(vbp);
            _buildUiElements = new modules.BuildUiElements(uiCanvas);
            // The footer receives OnBackPackClose so closing the backpack also hides open headers.
            Footer.SetBackPack(vbp, _playerBackPack, OnBackPackClose);
            // The footer receives OpenBuildFooter as the factory for its build footer panel.
            Footer.OpenBuildUI(buildUi.OpenBuildFooter);
        }


        public void SetInterPinPoint(List<InterObject> interObjects, Vector3 offset, InterDataPack dataPack)
        {
            _interNodeInstancer.SetInterPinPoint(interObjects, offset, dataPack);
        }

        public void TurnOffHeaderItems()
        {
            HideHeaderItems();
            // Requires LateInit to have run, since _playerBackPack is null before then.
            _playerBackPack.OpenTransactions(null, null, false);
        }

        private void HideHeaderItems()
        {
            UiHeaderNodeBase.HideAll();
        }

        public void ToggleHeaderUi(VirtualBackpackBase receiver, VirtualBackpackBase emitter, InterDataPack dataPack)
        {
            // Existing headers are hidden before a new one is created, so only the newest is
            // visible.
            HideHeaderItems();
            // Create picks the subclass and Instantiate builds its panel; the node itself is then
            // held only through the panel's destroy callback.
            UiHeaderNodeBase.Create(_playerBackPack, uiCanvas, dataPack).Instantiate(receiver, emitter, dataPack);
        }

        private void OnBackPackClose(bool b)
        {
            // Only a close (false) hides headers; opening the backpack leaves them as they are.
            if (!b)
            {
                HideHeaderItems();
            }
        }

        public void HideBuildUi()
        {
            HideHeaderItems();
            Footer.CloseBuildUi(buildUi);
        }
    }

    public class InterNodeInstancer
    {
        private Transform _trackerCanvas;
        private ConfigurableTracker _interPinPoint;

        public InterNodeInstancer(Transform trackerCanvas)
        {
            _trackerCanvas = trackerCanvas;
        }

        public void SetInterPinPoint(List<InterObject> interObjects, Vector3 offset, InterDataPack dataPack)
        {
            // The coroutine runs through Run, as InterNodeInstancer is not a MonoBehaviour and
            // cannot start one itself.
            Run.Start(DelayedSet_C(interObjects, offset, dataPack));
        }

        private IEnumerator DelayedSet_C(List<InterObject> interObjects, Vector3 offset,
            InterDataPack dataPack)
        {
            // Deferred to the end of the frame, so interObjects is read then, not at call time,
            // and sees changes made earlier in that frame.
            yield return new WaitForEndOfFrame();
            Debug.Log($"[BRANCH] Set Inter PinPoint, inter Objects: {interObjects.Count}");
            
            // The previous pin point is hidden, not destroyed, and the field is then overwritten.
            if (_interPinPoint)
            {
                _interPinPoint.HideTracker();
            }

            // An empty list only hides the old pin point; no new one is made.
            if (interObjects.Count == 0)
            {
                yield break;
            }

            _interPinPoint =
                UnityEngine.Object.Instantiate(PrefabManager.I.interPinPoint, _trackerCanvas.position,
                    _trackerCanvas.rotation, _trackerCanvas);

            // Only the first object is followed on screen, but every object is passed to the
            // tracker setup.
            var firstObject = interObjects.First();
            var target = firstObject.transform;
            _interPinPoint.SetTarget(target, offset);
            _interPinPoint.SetupTracker(dataPack, interObjects.ToArray());
        }
    }

    public class UiHeaderBuildProc : UiHeaderNodeBase
    {
        /// <summary>
        /// Passes no backpack, as this header never uses one.
        /// </summary>
        public UiHeaderBuildProc(Transform uiCanvas) : base(null, uiCanvas)
        {
        }

        protected override UnityEngine.MonoBehaviour InstantiateConcrete(VirtualBackpackBase receiver,
            VirtualBackpackBase emitter, InterDataPack interDataPack)
        {
            // Instantiated without a parent, unlike the other headers, and set up with SetHeader
            // before returning.
            var bUi = UnityEngine.Object.Instantiate(PrefabManager.I.buildCatalogueUi);
            bUi.SetHeader();
            return bUi;
        }
    }

    public class UiHeaderCraftMachine : UiHeaderNodeBase
    {
        public UiHeaderCraftMachine(PlayerBackpack playerBackPack, Transform uiCanvas) : base(playerBackPack, uiCanvas)
        {
        }

        protected override UnityEngine.MonoBehaviour InstantiateConcrete(VirtualBackpackBase receiver,
            VirtualBackpackBase emitter, InterDataPack interDataPack)
        {
            // Opens the backpack in transaction mode between receiver and emitter before the
            // machine panel appears.
            playerBackPack.OpenTransactions(receiver, emitter, true);
            var inter = interDataPack.interObj;
            var interUi = GetCraftMachineUi(inter);
            interUi.SetupBackPack(receiver, emitter, interDataPack);
            Debug.Log($"Craft Machine Inter Object: {inter}");

            // The cast throws if the interaction object is not a CraftingMachine.
            interUi.SetCraftingMachine(((world.land.environment.craft.CraftingMachine)inter));
            interUi.Offset(UiManager.I.PadT);
            return interUi;
        }

        private CraftMachineUi GetCraftMachineUi(InterObject interObject)
        {
            CraftMachineUi prefab;
            switch (interObject.GetInterType())
            {
                case InterObjectType.SmelterForge:
                    prefab = PrefabManager.I.craftingMachineUserInterface;
                    break;
                case InterObjectType.Workbench:
                    prefab = PrefabManager.I.workbenchUserInterface;
                    break;
                default:
                    // Create sends only forge and workbench types to this class, each with its own
                    // panel prefab; any other type throws here.
                    throw new System.ArgumentOutOfRangeException();
            }
            return UnityEngine.Object.Instantiate(prefab, uiCanvas);
        }
    }

    public class UiHeaderGeneric : UiHeaderNodeBase
    {
        public UiHeaderGeneric(PlayerBackpack playerBackPack, Transform uiCanvas) : base(playerBackPack, uiCanvas)
        {
            Debug.LogError("Calling non-implemented header!");
        }

        protected override UnityEngine.MonoBehaviour InstantiateConcrete(VirtualBackpackBase receiver,
            VirtualBackpackBase emitter, InterDataPack interDataPack)
        {
            Debug.LogError("Calling non-implemented header!");
            // Builds a throwaway object, clones its Filler with Instantiate, then destroys the
            // original, leaving one Filler object that meets both interfaces that Instantiate
            // casts to.
            var go = new GameObject("Filler object");
            var filler = UnityEngine.Object.Instantiate(go.AddComponent<Filler>());
            UnityEngine.Object.Destroy(go);
            return filler;
        }

        private class Filler : MonoBehaviour, global::ui.inventory.IAppearHideToggle, global::ui.crafting.IOnDestroyEvent
        {
            public void Appear()
            {
                Debug.LogError("Calling non-implemented header!");
            }

            public void Hide()
            {
                Debug.LogError("Calling non-implemented header!");
            }

            public void Toggle()
            {
                Debug.LogError("Calling non-implemented header!");
            }

            public event Action OnDestroyEvent;

            private void OnDestroy()
            {
                // Fires when Unity destroys the filler, which unregisters the header node.
                OnDestroyEvent?.Invoke();
            }
        }
    }

    public abstract class UiHeaderNodeBase : IDisposable
    {
        protected PlayerBackpack playerBackPack;
        protected MonoBehaviour itemUi;
        protected Transform uiCanvas;
        /// <summary>
        /// Static, so HideAll reaches headers made by every node; an entry leaves only when its
        /// panel is destroyed.
        /// </summary>
        private static List<global::ui.inventory.IAppearHideToggle> _appearHideToggles = new List<global::ui.inventory.IAppearHideToggle>();

        protected abstract MonoBehaviour InstantiateConcrete(VirtualBackpackBase receiver, VirtualBackpackBase emitter,
            InterDataPack interDataPack);

        public UiHeaderNodeBase(PlayerBackpack playerBackPack, Transform uiCanvas)
        {
            this.playerBackPack = playerBackPack;
            this.uiCanvas = uiCanvas;
        }

        public void Instantiate(VirtualBackpackBase receiver, VirtualBackpackBase emitter, InterDataPack interDataPack)
        {
            itemUi = InstantiateConcrete(receiver, emitter, interDataPack);
            // Both casts throw unless the concrete panel implements IAppearHideToggle and
            // IOnDestroyEvent.
            var hideToggle = (global::ui.inventory.IAppearHideToggle)itemUi;
            _appearHideToggles.Add(hideToggle);
            ((global::ui.crafting.IOnDestroyEvent)itemUi).OnDestroyEvent += () =>
            {
                // On destroy the panel unregisters itself and the node releases its references.
                _appearHideToggles.Remove(hideToggle);
                Dispose();
            };
            hideToggle.Appear();
        }

        public static void HideAll()
        {
            // Hides but does not destroy, so hidden panels stay in the list.
            foreach (var th in _appearHideToggles)
            {
                th.Hide();
            }
        }

        public void Dispose()
        {
            uiCanvas = null;
            playerBackPack = null;
            // The Unity null check skips a panel already destroyed; Destroy receives the
            // component, so only the component is removed, not its GameObject.
            if (itemUi)
            {
                UnityEngine.Object.Destroy(itemUi);
            }

            itemUi = null;
        }

        public static UiHeaderNodeBase Create(PlayerBackpack playerBackPack, Transform uiCanvas,
            InterDataPack interDataPack)
        {
            UiHeaderNodeBase s;
            // Generic, ore node and unlisted types all fall back to UiHeaderGeneric, which logs an
            // error; each quest type passes its own type on to UiHeaderQuest.
            switch (interDataPack.interObj.GetInterType())
            {
                case InterObjectType.Generic:
                    s = new UiHeaderGeneric(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.OreNode:
                    s = new UiHeaderGeneric(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.Storage:
                    s = new UiHeaderStorage(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.SmelterForge:
                    s = new UiHeaderCraftMachine(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.Workbench:
                    s = new UiHeaderCraftMachine(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.ConstructionSite:
                    s = new global::ui.building.UiHeaderConstruction(playerBackPack, uiCanvas);
                    break;
                case InterObjectType.QuestBattery:
                    s = new global::ui.building.UiHeaderQuest(playerBackPack,uiCanvas,InterObjectType.QuestBattery);
                    break;
                case InterObjectType.QuestFridge:
                    s = new global::ui.building.UiHeaderQuest(playerBackPack,uiCanvas,InterObjectType.QuestFridge);
                    break;
                case InterObjectType.QuestSleep:
                    s = new global::ui.building.UiHeaderQuest(playerBackPack,uiCanvas,InterObjectType.QuestSleep);
                    break;
                    
                default:
                    s = new UiHeaderGeneric(playerBackPack, uiCanvas);
                    break;
            }

            return s;
        }
    }

    public class UiHeaderStorage : UiHeaderNodeBase
    {
        public UiHeaderStorage(PlayerBackpack playerBackPack, Transform uiCanvas) : base(playerBackPack, uiCanvas)
        {
        }

        protected override MonoBehaviour InstantiateConcrete(VirtualBackpackBase receiver, VirtualBackpackBase emitter,
            InterDataPack interDataPack)
        {
            // Like the craft header, opens backpack transactions first, then places the storage
            // panel padded by UiManager.PadT and binds it to the receiver alone.
            playerBackPack.OpenTransactions(receiver, emitter, true);
            var sUi = UnityEngine.Object.Instantiate(PrefabManager.I.storageUi, uiCanvas);
            sUi.Offset(UiManager.I.PadT);
            sUi.SetupBackPack(receiver);
            return sUi;
        }
    }
}
