/*
 * Runs the habitat scene's life support: outdoor oxygen, suit power and radiation, the airlock,
 * the habitat battery, fridge and charger, and the game's end on death. Habitat builds every
 * object the scene would wire in its inspector, then fills the private fields through
 * Inspector.Set before activating. PlayerSceneManager ties the oxygen, radiation, power, gauge and
 * clothing modules together, and the ScenarioManager and HabitatManager refer to it. Each test
 * disposes its Habitat, which destroys the root, unlocks the lockers and unpauses the runner. The
 * numbers in the asserts follow the rates set in the constructor, with 60 frames counted as one
 * second.
 */
using System;
using System.Linq;
using core.ui;
using Crust;
using Crust.Player;
using Crust.Story;
using Crust.UI;
using general;
using player;
using TMPro;
using ui.gameInterface.powSwitch;
using ui.trackers;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Utilities.tools;
using Utility.Lockers;
using world.Common;
using world.data;
using world.land.environment;
using world.land.environment.enums;
using Xunit;
using static Crust.Player.PowerModule.PowerFactor;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Life support outdoors, the airlock, the habitat's battery, fridge and charger, and death.</summary>
    [Collection("Game")]
    public class LifeSupportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the game is booted before every test.
        /// </summary>
        public LifeSupportTests() => TestGame.Boot();

        [Fact]
        public void OutdoorsOxygenAndSuitPowerDrainAndRadiationBuildsIndoorsOxygenRefills()
        {
            using var h = new Habitat();
            EngineLoop.Frames(10);
            // Indoors, after ten frames, all three gauges are full.
            Assert.Equal((1f, 1f, 1f), (h.RadGauge.value, h.OxiGauge.value, h.PwrGauge.value));

            // Toggling the airlock puts the player outside. 120 frames are 2 s: oxygen falls 4 of
            // 100, power 2 of 100 and radiation rises 180 of 1000.
            h.Scene.AirlockToggle();
            EngineLoop.Frames(120);
            Assert.Equal(0.96f, h.OxiGauge.value, 3); // 2 units a second of 100
            Assert.Equal(0.98f, h.PwrGauge.value, 3); // the base drain, 1 a second
            Assert.Equal(0.82f, h.RadGauge.value, 3); // 3 clear rays: 3² × 10 of 1000 a second

            // Entering the isotope's trigger raises the ray count to 4, so one second adds 160 of
            // 1000.
            var isotope = h.Go("Isotope", null, typeof(IsotopeIrratiation));
            var body = h.Player.GetComponent<Collider>();
            isotope.SendMessage("OnTriggerEnter", body);
            EngineLoop.Frames(60);
            Assert.Equal(0.66f, h.RadGauge.value, 3); // 4² × 10

            // A carried portable charger turns the rays into suit power (0.5 × 3 a second) and takes half the dose.
            h.Player.PlayerBackpack.AddItem(ResMatType.RecPortable);
            isotope.SendMessage("OnTriggerExit", body);
            EngineLoop.Frames(60);
            Assert.Equal(0.975f, h.PwrGauge.value, 3);
            Assert.Equal(0.615f, h.RadGauge.value, 3);

            // Back indoors, oxygen and suit power refill to full while the radiation dose stays at
            // 0.615.
            h.Scene.AirlockToggle();
            EngineLoop.Frames(60);
            Assert.Equal(0.615f, h.RadGauge.value, 3);
            Assert.Equal((1f, 1f), (h.OxiGauge.value, h.PwrGauge.value));
        }

        [Fact]
        public void RunningOutOfOxygenOrSuitPowerOrReachingTheRadiationLimitEndsTheGame()
        {
            // Three ways to die, each a new scene: 1 unit of oxygen, a base drain of 100 a second,
            // or a dose already at 995. Only the last reports the rad module's death.
            foreach (var (scene, radDeaths) in new (Func<Habitat>, int)[] { (() => new Habitat(oxygen: 1), 0), (() => new Habitat(baseDrain: -100), 0), (() => new Habitat(radiation: 995), 1) })
            {
                using var h = scene();
                var deaths = 0;
                h.Rad.OnDeath += () => deaths++;
                h.Scene.AirlockToggle();
                // The movement input stays held, so the test can check that death locks movement
                // and the player does not walk.
                InputSystem.Perform("player/Movement", new Vector2(0, 1)); // the stick is held through the death
                EngineLoop.Frames(90);
                Assert.True(h.Figure.GetBool("Death"));
                Assert.True(Locker.Movement.Locked);
                // The death animation plays first; the end screen only appears after the 180
                // frames that follow.
                Assert.False(h.End.gameObject.activeSelf);

                var at = h.Player.transform.position;
                EngineLoop.Frames(180);
                InputSystem.Cancel("player/Movement");
                // During those frames the position does not change and Walk stays false, even
                // though the stick is held.
                Assert.Equal(at, h.Player.transform.position);
                Assert.False(h.Figure.GetBool("Walk"));
                Assert.Equal(radDeaths, deaths); // the rad module's death is told once
                Assert.True(h.End.gameObject.activeSelf);
                Assert.Equal("Навеки остался под звездами", h.EndHeader.text);
                // The end screen shows the outdoor-death splash sprite that the Habitat
                // constructor wired in.
                Assert.Same(h.OutsideDeath, h.Splash.sprite);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheAirlockSwitchesSidesDoorsAndSuitAndStaysShutWithTooMuchRadiation()
        {
            // A starting dose of 700 of 1000 sets up the check at the end that the airlock stays
            // shut.
            using var h = new Habitat(radiation: 700);
            var airlock = h.Node(h.Toggle<ToggleInterObject>("Airlock", h.Scene.AirlockToggle));
            Assert.Equal("Airlock", airlock.GetComponentInChildren<TMP_Text>().text);
            // Doors() gives the two doors' rounded yaw and the airlock light's colour: (90, 0,
            // green) indoors and (0, 90, red) outdoors.
            Assert.Equal((90f, 0f, Color.green), h.Doors());

            airlock.onClick.Invoke();
            // The second click comes while the doors are still moving, so it changes nothing.
            airlock.onClick.Invoke(); // ignored while the doors move
            EngineLoop.Frames(120);
            Assert.Equal((0f, 90f, Color.red), h.Doors());
            Assert.True(h.SuitMesh.enabled && !h.HomeMesh.enabled);
            Assert.True(h.OxiGauge.value > 0);

            airlock.onClick.Invoke();
            EngineLoop.Frames(120);
            Assert.Equal((90f, 0f, Color.green), h.Doors());
            // Coming back in swaps the suit mesh for the overalls and plays the transformation
            // particles.
            Assert.True(h.HomeMesh.enabled && !h.SuitMesh.enabled && h.Henshin.isPlaying);

            // Two seconds outside add 180 to the 700 the dose started at, so the third toggle
            // leaves the doors shut and the story frame shows its Radiation message.
            airlock.onClick.Invoke(); // the dose outside passed 0.65: the story speaks instead
            EngineLoop.Frames(120);
            Assert.Equal((90f, 0f, Color.green), h.Doors());
            Assert.Equal("Radiation", h.FrameHeader.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheHeadlightAndToolsAddTheirPowerDrain()
        {
            using var h = new Habitat();
            h.Scene.AirlockToggle();
            // Returns the gauge's fall over one second, in units of the 100-unit gauge.
            float Drain()
            {
                var before = h.PwrGauge.value;
                EngineLoop.Frames(60);
                return (before - h.PwrGauge.value) * 100;
            }
            // Each range is the base drain plus the active rates from the factor table: light 2
            // gives 3, a small tool 3 more gives 6, a large tool 4 instead gives 7.
            Assert.InRange(Drain(), 0.9f, 1.1f);
            InputSystem.Perform("player/LightToggle");
            Assert.True(h.Headlight.enabled);
            Assert.InRange(Drain(), 2.9f, 3.1f);
            h.Figure.MultiTool(true);
            Assert.InRange(Drain(), 5.9f, 6.1f);
            h.Figure.MultiTool(false);
            h.Figure.MineResource(true);
            Assert.InRange(Drain(), 6.9f, 7.1f);
            h.Figure.MineResource(false);
            InputSystem.Perform("player/LightToggle");
            Assert.False(h.Headlight.enabled);
            Assert.InRange(Drain(), 0.9f, 1.1f);
        }

        [Fact]
        public void TheHabitatBatteryDrainsAndItsHeaderChargesItFromTheCarriedCharger()
        {
            using var h = new Habitat();
            // The battery starts at 100000 seconds and counts down while the habitat runs.
            EngineLoop.Frames(130);
            Assert.Equal(99997, HabitatManager.BatteryState.SecondsLeft);

            h.Player.PlayerBackpack.AddItem(ResMatType.RecCharger);
            h.Scene.AirlockToggle();
            // Two seconds outside with the charger carried at 90 a second × 0.25 give 45 of 100 on
            // the charger's switch text.
            EngineLoop.Frames(120); // 90 a second of flow × 0.25
            h.Scene.AirlockToggle();
            EngineLoop.Frames(100);
            Assert.Equal("45/100", h.ChargerText.text);

            Assert.Equal(99994, HabitatManager.BatteryState.SecondsLeft);
            h.OpenHeader<UiBatteryHeader>(InterObjectType.QuestBattery, header =>
            {
                // 99994 s shown as 27 h 46 m 34 s.
                Assert.Equal("27ч 46м 34с", header.Find<TMP_Text>("PowerAmountText").text);
                Assert.Equal(0.385f, header.Find<Image>("FillMask").fillAmount, 3);
                Assert.False(header.Find<Image>("ChargePlaceholder").gameObject.activeSelf);

                // Charging turns 45 of 100 into 20 h × 0.45 = 9 h = 32400 s, and the charger text
                // drops to 0/100.
                header.Find<Button>("ChargeBtn").onClick.Invoke(); // 45 of 100 buys 20 h × 0.45
                Assert.Equal(99994 + 32400, HabitatManager.BatteryState.SecondsLeft);
                Assert.Equal("36ч 46м 34с", header.Find<TMP_Text>("PowerAmountText").text);
                Assert.Equal(0.51f, header.Find<Image>("FillMask").fillAmount, 3);

                // The header is shown, so Toggle hides it and the header is destroyed within 30
                // frames.
                header.Toggle(); // shown, so the toggle hides it and it goes
                EngineLoop.Frames(30);
                Assert.False(header);
            });
            Assert.Equal("0/100", h.ChargerText.text);

            // A destroyed habitat manager no longer drains its battery.
            var battery = HabitatManager.BatteryState;
            Object.Destroy(Object.FindObjectOfType<HabitatManager>().gameObject);
            EngineLoop.Frame();
            var left = battery.SecondsLeft;
            EngineLoop.Frames(130);
            Assert.Equal(left, battery.SecondsLeft);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheFridgeTakesProvisionsAndInstallingTheChargerPowersTheHabitat()
        {
            using var h = new Habitat();
            var bp = h.Player.PlayerBackpack;
            bp.AddItem(ResMatType.FoodPack, 3);
            bp.AddItem(ResMatType.HealthPack, 2);
            h.OpenHeader<UiQuestFridgeHeader>(InterObjectType.QuestFridge, header =>
            {
                // The header shows 6 days and 1 medicine at the start. The transfer moves in the 3
                // food packs and 2 health packs and empties the backpack.
                Assert.Equal("<size=60>6</size>\nдней", header.Find<TMP_Text>("ProvisionDays").text);
                header.Find<Button>("TransferBtn").onClick.Invoke();
                Assert.Equal("<size=60>9</size>\nдней", header.Find<TMP_Text>("ProvisionDays").text);
                Assert.Equal("<size=60>3</size>\nштуки", header.Find<TMP_Text>("MedCount").text);
            });
            Assert.Equal((9, 3), (HabitatManager.Fridge.Provisions, HabitatManager.Fridge.Medicine));
            Assert.Empty(bp.resItems);

            // Carrying both the charger and the power adapter shows the charger's construction
            // node.
            bp.AddItem(ResMatType.RecCharger);
            bp.AddItem(ResMatType.PowerAdapter);
            Assert.True(h.RecNode.activeSelf);
            var install = h.Node(h.Toggle<ToggleInterObjectTimed>("Install", h.Scenario.InstallRec));
            // The install toggle works for 1 s and has taken both items from the backpack by the
            // time 90 frames have run.
            install.onClick.Invoke();
            EngineLoop.Frames(90);
            Assert.Equal(0.7f, install.transform.Find("Fill").GetComponent<Image>().fillAmount, 3);
            Assert.Empty(bp.resItems);
            h.OpenHeader<UiBatteryHeader>(InterObjectType.QuestBattery, header =>
            {
                // Once the charger is installed, the battery header shows its connected text and a
                // full fill.
                Assert.Equal("Подключено", header.Find<TMP_Text>("PowerAmountText").text);
                Assert.Equal(1f, header.Find<Image>("FillMask").fillAmount);
            });
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>The habitat scene's objects for life support, with the inspector values the scene gives them.</summary>
    internal sealed class Habitat : IDisposable
    {
        /// <summary>
        /// Every object the class makes hangs under this root, so Dispose removes the whole scene
        /// by destroying it.
        /// </summary>
        private readonly GameObject _root = new("Habitat scene");
        public readonly PlayerController Player;
        public readonly Animator Figure;
        public readonly Light Headlight, AirlockLight;
        public readonly Slider RadGauge, OxiGauge, PwrGauge;
        public readonly Transform InnerDoor, OuterDoor;
        public readonly Renderer SuitMesh, HomeMesh;
        public readonly ParticleSystem Henshin;
        public readonly PlayerSceneManager Scene;
        public readonly ScenarioManager Scenario;
        public readonly EndgameUI End;
        public readonly TMP_Text EndHeader, FrameHeader, ChargerText;
        public readonly Image Splash;
        /// <summary>
        /// The sprite given to EndgameUI for an outdoor death, kept so the death test can check
        /// that the splash shows it.
        /// </summary>
        public readonly Sprite OutsideDeath = Sprite.Create(null, default, default);
        public readonly GameObject RecNode, Isotopes, FoundRec, FoundRecPort, FoundAdapter;
        public readonly Light Sun;
        public readonly Button Next;
        public readonly TMP_Text Sol;
        public readonly AudioSource Geiger;
        public readonly RadModule Rad;
        /// <summary>
        /// The three Geiger clips, in the low, medium and high order that the Geiger player's
        /// fields are set in below.
        /// </summary>
        public readonly AudioClip[] GeigerClips = { Resources.Load<AudioClip>("Geiger low"), Resources.Load<AudioClip>("Geiger med"), Resources.Load<AudioClip>("Geiger high") };

        /// <summary>The scene with its inspector values; a given storyboard, day, or number of sun rays replaces the defaults.</summary>
        public Habitat(float oxygen = 100, float radiation = 0, float baseDrain = -1, StoryboardStorage board = null, int day = 1, int rays = 3)
        {
            // The sun is tilted 15° with a yaw of 90°; the rad module measures its rays from this
            // transform.
            Sun = Go("Sun", null, typeof(Light)).GetComponent<Light>();
            var sun = Sun.transform;
            sun.eulerAngles = new Vector3(15, 90, 0);
            var p = Go("Player", null, typeof(NavMeshAgent), typeof(SphereCollider));
            p.tag = "Player";
            Figure = Go("Figure", Go("FigurineAnchor", p.transform).transform, typeof(Animator)).GetComponent<Animator>();
            Go("Camera_Anchor", p.transform);
            Headlight = Go("Headlight", p.transform, typeof(Light)).GetComponent<Light>();
            Headlight.enabled = false;
            SuitMesh = Go("Suit", p.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
            HomeMesh = Go("Overalls", p.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
            HomeMesh.enabled = false;
            Player = p.AddComponent<PlayerController>();
            Henshin = Go("Henshin", p.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            RadGauge = Go("RadGauge", null, typeof(Slider)).GetComponent<Slider>();
            OxiGauge = Go("OxiGauge", null, typeof(Slider)).GetComponent<Slider>();
            PwrGauge = Go("PwrGauge", null, typeof(Slider)).GetComponent<Slider>();

            InnerDoor = Go("InnerDoor").transform;
            OuterDoor = Go("OuterDoor").transform;
            AirlockLight = Go("AirlockLight", null, typeof(Light)).GetComponent<Light>();
            // Add leaves the airlock inactive while its doors, blockers and light are set; it is
            // activated only once all of them are in place.
            var door = Add<DoorSwitch>(Go("Airlock"), "_innerDoor", InnerDoor, "_outerDoor", OuterDoor, "_outside", false,
                "_outerBlocker", Go("OuterBlocker", null, typeof(NavMeshObstacle)).GetComponent<NavMeshObstacle>(),
                "_innerBlocker", Go("InnerBlocker", null, typeof(NavMeshObstacle)).GetComponent<NavMeshObstacle>(), "_airlockLight", AirlockLight);
            door.gameObject.SetActive(true);

            var rec = Go("RecSwitch", null, typeof(RectTransform));
            var recFill = Go("FillMask", rec.transform, typeof(Image)).GetComponent<Image>();
            ChargerText = Text("PowerAmountText", rec.transform);
            Go("OffImg1", rec.transform, typeof(Image));
            // The switch is inactive while PowerSwitch is added, so its target images are set
            // before it wakes.
            rec.SetActive(false);
            var recSwitch = Set(rec.AddComponent<PowerSwitch>(), "targetImages", new[] { recFill });
            rec.AddComponent<Button>();
            rec.SetActive(true);

            var frame = Add<ScenarioFrame>(Go("StoryFrame", null, typeof(RectTransform)));
            FrameHeader = Text("Header", frame.transform);
            Set(frame, "_header", FrameHeader, "_mainText", Text("Text", frame.transform),
                "_nextBtn", Next = Go("Next", frame.transform, typeof(Button)).GetComponent<Button>());
            frame.gameObject.SetActive(true);
            // With no storyboard given, a default holds three Too_Much_Rad messages, each with a
            // Radiation header, which the airlock test expects.
            board ??= Set(ScriptableObject.CreateInstance<StoryboardStorage>(), "_flagEvents", new StoryFlagEvents[0], "_messages",
                Enumerable.Range(1, 3).Select(i => new StoryMessage { Key = $"Too_Much_Rad_{i}", Header = "Radiation", Message = "Stay in.", NextKey = "", PointerKeys = new string[0] }).ToArray());

            End = Add<EndgameUI>(Go("Endgame"));
            EndHeader = Text("Header", End.transform);
            Splash = Go("Splash", End.transform, typeof(Image)).GetComponent<Image>();
            Set(End, "_toMenuBtn", Go("ToMenu", End.transform, typeof(Button)).GetComponent<Button>(), "_exitBtn", Go("Exit", End.transform, typeof(Button)).GetComponent<Button>(),
                "_splashScreen", Splash, "_header", EndHeader, "_outsideDeath", OutsideDeath, "_insideDeath", Sprite.Create(null, default, default),
                "_saved", Sprite.Create(null, default, default), "_foreshadow", Go("Foreshadow", End.transform, typeof(Image)).GetComponent<Image>(),
                "_tadaSound", Go("Tada", End.transform, typeof(AudioSource)).GetComponent<AudioSource>());

            // A plain module object rather than a component, set by field name like the components
            // and handed to ScenarioManager.
            var days = Set(new DayCirculationModule(), "_day", day, "_lightTransform", sun, "_blackScreen", Go("Black", null, typeof(CanvasGroup)).GetComponent<CanvasGroup>(),
                "_textRoot", Go("DayTexts", null, typeof(CanvasGroup)).GetComponent<CanvasGroup>(), "_solText", Sol = Text("Sol"), "_resLeftText", Text("Res"),
                "_powLeftText", Text("Pow"), "_foodLeftText", Text("Food"), "_medLeftText", Text("Med"), "_shuttleText", Text("Shuttle"));
            // ScenarioManager is filled now, but its _playerSceneManager field is set only after
            // Scene exists, because the two refer to each other.
            Scenario = Add<ScenarioManager>(Go("Scenario"), "_playerController", Player, "_circulationModule", days,
                "_chargerModule", Set(new RecChargerModule(), "_powerGainMult", 0.25f, "_recPowerSwitch", recSwitch),
                "_isotopeRoot", Isotopes = Go("Isotopes"), "_recConstructionNode", RecNode = Go("RecNode"),
                "_recStorage", Go("RecStorage", null, typeof(StorageInterObject)).GetComponent<StorageInterObject>(),
                "_storyteller", Set(new Storyteller(), "_frame", frame, "_storyboard", board, "_trackerCanvas", _root.transform,
                    "_pointerPrefab", Resources.Load<PoiPinPoint>("Prefabs/Ui/Poi PinPoint")),
                "_foundRec", FoundRec = Go("FoundRec"), "_foundRecPort", FoundRecPort = Go("FoundRecPort"), "_foundAdapter", FoundAdapter = Go("FoundAdapter"), "_endgameUi", End);
            // The construction node, the isotopes and the found items start hidden; scenario steps
            // such as carrying the charger and adapter show them.
            RecNode.SetActive(false);
            Isotopes.SetActive(false);
            foreach (var found in new[] { FoundRec, FoundRecPort, FoundAdapter }) found.SetActive(false);
            var home = Add<HabitatManager>(Go("Habitat"), "_scenarioManager", Scenario,
                "_fridgeModule", Set(new FridgeModule(), "_playerController", Player), "_battery", Set(new BatteryModule(), "_batterySeconds", 100000));

            // OxiModule is not reachable by name from here, so it is created through reflection
            // with its non-public constructor allowed.
            var oxi = Activator.CreateInstance(typeof(PlayerSceneManager).Assembly.GetType("Crust.Player.OxiModule"), true);
            Set(oxi, "_currentValue", oxygen, "_consumptionRate", 2f, "_replenishRate", 10f);
            Scene = Add<PlayerSceneManager>(Go("PlayerScene"), "_playerController", Player, "_outside", false, "_playerHeadlight", Headlight,
                "_doorSwitch", door, "_scenarioManager", Scenario, "_oxiModule", oxi,
                "_gaugeModule", Set(new PlayerGaugeModule(), "_radGauge", RadGauge, "_oxiGauge", OxiGauge, "_powerGauge", PwrGauge, "_oxiDefault", 1f, "_pwrDefault", 1f),
                "_radModule", Rad = Set(new RadModule(), "_lightTransform", sun, "_playerTransform", p.transform, "_radSaturation", 10f, "_currentRadValue", radiation,
                    "_radLineOffsets", new[] { Vector3.up, Vector3.left, Vector3.right }.Take(rays).ToArray(), "_geiger", Set(Go("Geiger", null, typeof(GeigerSoundPlayer)).GetComponent<GeigerSoundPlayer>(),
                    "_geigerLow", GeigerClips[0], "_geigerMed", GeigerClips[1], "_geigerHigh", GeigerClips[2])),
                "_powerModule", Set(new PowerModule(), "_powerFactors", new[]
                {
                    Rate(BaseConsumption, baseDrain), Rate(LightCons, -2), Rate(SmallTool, -3), Rate(LargeTool, -4), Rate(RadReplenish, 0.5f), Rate(BaseReplenish, 10)
                }),
                "_playerClothModule", Set(new ClothModule(), "_insideMeshes", new[] { HomeMesh }, "_outsideMeshes", new[] { SuitMesh },
                    "_recPortables", new[] { Go("RecProp", p.transform) }, "_henshinParticles", Henshin));
            // Activation order is habitat, then scenario, then scene, and only after every
            // cross-reference is set.
            Set(Scenario, "_playerSceneManager", Scene);
            Geiger = _root.transform.Find("Geiger").GetComponent<AudioSource>();
            home.gameObject.SetActive(true);
            Scenario.gameObject.SetActive(true);
            Scene.gameObject.SetActive(true);
        }

        private static Pair<PowerModule.PowerFactor, float> Rate(PowerModule.PowerFactor f, float rate) => new(f, rate);

        /// <summary>
        /// Rounded and taken modulo 360, so a door at a full turn reads 0.
        /// </summary>
        public (float inner, float outer, Color light) Doors() =>
            (Mathf.Round(InnerDoor.localEulerAngles.y) % 360, Mathf.Round(OuterDoor.localEulerAngles.y) % 360, AirlockLight.color);

        /// <summary>A toggle in the habitat whose OnToggle the scene wires to the given action.</summary>
        public T Toggle<T>(string name, UnityAction action) where T : ToggleInterObject
        {
            // The toggle's OnToggle event is built here and calls the given action, as the scene's
            // inspector wiring would.
            var onToggle = new UnityEvent();
            onToggle.AddListener(action);
            var toggle = Add<T>(Go(name), "_toggleName", name, "OnToggle", onToggle);
            // Timed toggles work for one second, which the install test relies on.
            if (toggle is ToggleInterObjectTimed) Set(toggle, "_workTimeSec", 1f);
            toggle.gameObject.SetActive(true);
            return toggle;
        }

        /// <summary>The interaction pin's button for an object in reach, as the tracker places it on its pivot.</summary>
        public Button Node(InterObject obj)
        {
            // AddButtonToPivot puts the pin's button as the pivot's first child, and this returns
            // that button.
            var pivot = Go("Pivot", null, typeof(RectTransform)).transform;
            obj.AddButtonToPivot(pivot, new InterDataPack(obj, Player.PlayerBackpack, Figure));
            return pivot.GetChild(0).GetComponent<Button>();
        }

        /// <summary>
        /// Opens a quest header from its pin through the HUD canvas, looks at it, and takes the canvas down again.
        /// </summary>
        public void OpenHeader<T>(InterObjectType type, Action<T> look) where T : Component
        {
            // The HUD canvas is made for this one look and destroyed in finally, so a failing
            // assert in look does not leave it behind.
            var (hud, _, _) = TestGame.Hud(byPlayer: true);
            var canvas = hud.gameObject;
            var ui = hud.UiCanvas;
            // A quest object of the given type whose pin opens the matching header on the HUD's UI
            // canvas.
            var quest = Add<QuestInterObject>(Go(type.ToString()), "_objectType", type, "_toggleName", type.ToString(), "OnToggle", new UnityEvent());
            quest.gameObject.SetActive(true);
            try
            {
                Node(quest).onClick.Invoke();
                look(ui.GetComponentInChildren<T>());
            }
            finally { Object.DestroyImmediate(canvas); }
        }

        /// <summary>
        /// Objects with no parent given go under the root, and SetParent with false keeps their
        /// local position.
        /// </summary>
        public GameObject Go(string name, Transform parent = null, params Type[] types)
        {
            var go = new GameObject(name, types);
            go.transform.SetParent(parent ? parent : _root.transform, false);
            return go;
        }

        private TMP_Text Text(string name, Transform parent = null) => Go(name, parent, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

        /// <summary>
        /// Deactivating before AddComponent keeps Awake and OnEnable from running until the fields
        /// are set; the caller activates the object afterwards.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            go.SetActive(false);
            return Set(go.AddComponent<T>(), fields);
        }

        /// <summary>
        /// fields alternates a field name with its value, so the array must have even length and a
        /// string at every even index.
        /// </summary>
        private static T Set<T>(T target, params object[] fields) where T : class
        {
            for (int i = 0; i < fields.Length; i += 2)
                Inspector.Set(target, (string)fields[i], fields[i + 1]);
            return target;
        }

        /// <summary>
        /// The frame lets the destroy take effect before the locks are released and the runner is
        /// unpaused for the next test.
        /// </summary>
        public void Dispose()
        {
            Object.Destroy(_root);
            EngineLoop.Frame();
            Locker.UnlockAll();
            Runner.Instance.Unpause();
        }
    }

    internal static class HeaderViews
    {
        /// <summary>
        /// Finds a direct child or a path under the header, then its component; Find returns null
        /// when nothing matches.
        /// </summary>
        public static T Find<T>(this Component header, string child) => header.transform.Find(child).GetComponent<T>();
    }
}
