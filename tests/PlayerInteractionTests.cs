using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using general.managers.saves;
using player;
using TMPro;
using ui.gameInterface.powSwitch;
using ui.trackers;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Utilities;
using Utility.Lockers;
using world.land.environment;
using world.land.environment.enums;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The player's movement, camera and interactions, and the world's interactable objects.</summary>
    [Collection("Game")]
    public class PlayerInteractionTests
    {
        public PlayerInteractionTests() => TestGame.Boot();

        [Fact]
        public void TheMovementActionWalksTheWayTheCameraFacesAndCamRotationTurnsItAQuarter()
        {
            using var h = new Habitat();
            var body = h.Player.transform;
            var anchor = body.Find("Camera_Anchor");
            anchor.localEulerAngles = Vector3.up * 315; // the scene's first orientation
            Vector3 Walk(Vector2 stick)
            {
                var from = body.position;
                InputSystem.Perform("player/Movement", stick);
                EngineLoop.Frames(10);
                Assert.Equal(stick != Vector2.zero && !Locker.Movement.Locked, h.Figure.GetBool("Walk"));
                InputSystem.Cancel("player/Movement");
                EngineLoop.Frame();
                Assert.False(h.Figure.GetBool("Walk"));
                Assert.True(body.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped);
                return body.position - from;
            }
            void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"{expected} != {actual}");
            float Yaw() => Mathf.Round(anchor.localEulerAngles.y) % 360;

            // 0.01 a frame along the camera's forward and right; the figure turns to face the way it walks.
            Near(anchor.forward * 0.1f, Walk(new Vector2(0, 1)));
            Near(anchor.forward, body.Find("FigurineAnchor").forward);
            Near(anchor.right * 0.1f, Walk(new Vector2(1, 0)));

            // A quarter turn to the right; a second request during the turn is dropped.
            InputSystem.Perform("player/CamRotation", 1f);
            InputSystem.Perform("player/CamRotation", 1f);
            EngineLoop.Frames(60);
            Assert.Equal(225, Yaw());
            Near(anchor.forward * 0.1f, Walk(new Vector2(0, 1)));

            // Two to the left, across 0: the stick follows the camera again.
            InputSystem.Perform("player/CamRotation", -1f);
            EngineLoop.Frames(60);
            Assert.Equal(315, Yaw());
            InputSystem.Perform("player/CamRotation", -1f);
            EngineLoop.Frames(60);
            Assert.Equal(45, Yaw());
            Near(anchor.forward * 0.1f, Walk(new Vector2(0, 1)));

            Locker.Movement.Lock();
            Assert.Equal(Vector3.zero, Walk(new Vector2(0, 1)));

            // A double tap held at the left edge turns the camera a quarter once.
            var touches = (List<Touch>)typeof(Input).GetField("Touches", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            touches.Add(new Touch { position = new Vector2(10, 500), tapCount = 2, phase = TouchPhase.Began });
            EngineLoop.Frame();
            touches[0] = new Touch { position = new Vector2(10, 500), tapCount = 2, phase = TouchPhase.Stationary };
            EngineLoop.Frames(90);
            touches.Clear();
            Assert.Equal(135, Yaw());
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>The scene's main camera, high above the ground and looking down.</summary>
        private static Camera Cam()
        {
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.position = Vector3.up * 50;
            cam.transform.eulerAngles = Vector3.right * 90;
            return cam.GetComponent<Camera>();
        }

        [Fact]
        public void EnteringAndLeavingTriggersKeepsThePinOverTheObjectsInReachAndLeavingADepositStopsMining()
        {
            SaveSystem.testMap = "";
            var ground = GroundMiningTests.Ground();
            var (hud, _, _) = TestGame.Hud();
            var cam = Cam();
            using var h = new Habitat();
            var lamp = h.Toggle<ToggleInterObject>("Lamp", () => { });
            lamp.transform.position = new Vector3(3, 0, 2);
            var deposit = GroundMiningTests.Deposits(ground).OrderByDescending(d => d.CurrentAmount).First();
            int start = deposit.CurrentAmount;
            var backpack = h.Player.PlayerBackpack;
            ConfigurableTracker Pin() => hud.GetComponentsInChildren<ConfigurableTracker>().SingleOrDefault();
            string[] Nodes() => Pin().GetComponentsInChildren<PinPointNodeBase>().Select(n => n.transform.FindComponentChild<TMP_Text>("InfoText").text).ToArray();
            void Over(params Component[] inReach)
            {
                var centre = inReach.Aggregate(Vector3.zero, (s, c) => s + c.transform.position) / inReach.Length;
                Assert.True(Vector2.Distance(cam.WorldToScreenPoint(centre), Pin().GetComponent<RectTransform>().anchoredPosition) < 0.01f);
            }
            void Enter(Component c) => h.Player.SendMessage("OnTriggerEnter", c.GetComponent<Collider>());

            // One object in reach: its node sits on the pin's pivot, the pin over it.
            Enter(lamp);
            EngineLoop.Frames(30);
            Assert.Equal(new[] { "Lamp" }, Nodes());
            Assert.Same(Pin().transform.Find("Pivot Point"), Pin().GetComponentInChildren<PinPointNodeBase>().transform.parent);
            Over(lamp);

            // Two: a new pin over both, a branch for each.
            Enter(deposit);
            EngineLoop.Frames(40);
            Assert.Equal(new[] { "Lamp", start.ToString() }, Nodes());
            Assert.Equal(2, Pin().GetComponentsInChildren<ConfigurableTrackerNode>().Length);
            Over(lamp, deposit);

            // Mining the deposit from its node, then walking away from it: mining stops, the pin is the lamp's again.
            Pin().GetComponentInChildren<ResourcePinPointNode>().GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(70);
            Assert.True(h.Figure.GetBool("MineDrill"));
            Assert.Equal(1, backpack.CurrentAmount());
            h.Player.SendMessage("OnTriggerExit", deposit.GetComponent<Collider>());
            Assert.False(h.Figure.GetBool("MineDrill"));
            EngineLoop.Frames(120);
            Assert.Equal((1, start - 1), (backpack.CurrentAmount(), deposit.CurrentAmount));
            Assert.Equal(new[] { "Lamp" }, Nodes());
            Over(lamp);

            // The lamp destroyed while in reach: it leaves too, and the pin goes.
            Object.Destroy(lamp.gameObject);
            EngineLoop.Frames(30);
            Assert.Null(Pin());
            Enter(deposit);
            EngineLoop.Frames(30);
            Assert.Equal(new[] { (start - 1).ToString() }, Nodes());
            Over(deposit);
            Assert.Empty(EngineLoop.Exceptions);
            GroundMiningTests.Clear(ground, hud, cam);
        }

        [Fact]
        public void TheObjectsPinsToggleRunTimedWorkOpenTheQuestHeaderAndGiveTheGenericNode()
        {
            var (hud, _, _) = TestGame.Hud();
            var cam = Cam();
            using var h = new Habitat();
            int lamp = 0, pump = 0;
            var objects = new InterObject[]
            {
                h.Toggle<ToggleInterObject>("Lamp", () => lamp++), h.Toggle<ToggleInterObjectTimed>("Pump", () => pump++),
                h.Toggle<QuestInterObject>("Fridge", () => { }), h.Go("Thing", null, typeof(SphereCollider)).AddComponent<GenericInterObject>()
            };
            Inspector.Set(objects[2], "_objectType", InterObjectType.QuestFridge);
            foreach (var o in objects) h.Player.SendMessage("OnTriggerEnter", o.GetComponent<Collider>());
            EngineLoop.Frames(40);
            PinPointNodeBase Node(string caption) => hud.GetComponentsInChildren<PinPointNodeBase>().Single(n => n.transform.FindComponentChild<TMP_Text>("InfoText").text == caption);
            Assert.Equal(4, hud.GetComponentsInChildren<ConfigurableTrackerNode>().Length);
            Assert.IsType<GenericPinPointNode>(Node("Generic Node"));
            void Press(string caption) => Node(caption).GetComponent<Button>().OnPointerClick(null);
            void Leave(int i) => h.Player.SendMessage("OnTriggerExit", objects[i].GetComponent<Collider>());

            Press("Lamp");
            Assert.Equal(1, lamp);

            // The timed toggle: the figure works, the node fills to 0.7 over the work's second, then it toggles once.
            var fill = Node("Pump").transform.Find("Fill").GetComponent<Image>();
            Press("Pump");
            EngineLoop.Frames(30);
            Press("Pump"); // ignored while busy
            Assert.True(h.Figure.GetBool("WorkTool"));
            Assert.InRange(fill.fillAmount, 0.3f, 0.4f);
            EngineLoop.Frames(40);
            Assert.Equal((1, 0.7f), (pump, fill.fillAmount));
            EngineLoop.Frames(60);
            Assert.Equal(1, pump);

            // The quest object opens its header, and leaving it closes the header.
            Press("Fridge");
            EngineLoop.Frames(30);
            Assert.True(hud.GetComponentInChildren<UiQuestFridgeHeader>());
            Leave(2);
            EngineLoop.Frames(60);
            Assert.False(hud.GetComponentInChildren<UiQuestFridgeHeader>());

            // Walking away from the pump while it works stops the work: no toggle, the figure stops.
            Press("Pump");
            EngineLoop.Frames(30);
            Leave(1);
            Assert.False(h.Figure.GetBool("WorkTool"));
            EngineLoop.Frames(60);
            Assert.Equal(1, pump);

            Press("Generic Node");
            Assert.Empty(EngineLoop.Exceptions);
            GroundMiningTests.Clear(hud, cam);
        }

        [Fact]
        public void TheLegacyCameraScriptPansZoomsAndChangesTheView()
        {
            // An orthographic camera 20 up its anchor, which looks straight down.
            var anchor = new GameObject("CamAnchor").transform;
            anchor.eulerAngles = Vector3.right * 90;
            var go = new GameObject("Camera", typeof(Camera));
            go.transform.SetParent(anchor, false);
            go.transform.localPosition = new Vector3(0, 0, -20);
            var cam = go.GetComponent<Camera>();
            cam.orthographic = true;
            go.AddComponent<CameraControlScript>();
            EngineLoop.Frame();

            // Dragging keeps the grabbed ground point under the pointer; released, the pointer moves alone.
            Input.mousePosition = new Vector3(960, 540);
            var grabbed = cam.ScreenToWorldPoint(Input.mousePosition);
            Input.SetMouseButton(0, true);
            EngineLoop.Frame();
            Input.mousePosition = new Vector3(1068, 594);
            EngineLoop.Frames(3);
            Assert.True(Vector3.Distance(new Vector3(-1, -0.5f, -20), go.transform.localPosition) < 1e-4f, go.transform.localPosition.ToString());
            Assert.True(Vector3.Distance(grabbed, cam.ScreenToWorldPoint(Input.mousePosition)) < 1e-4f);
            Input.SetMouseButton(0, false);
            EngineLoop.Frame();
            Input.mousePosition = new Vector3(0, 0);
            EngineLoop.Frames(3);
            Assert.True(Vector3.Distance(new Vector3(-1, -0.5f, -20), go.transform.localPosition) < 1e-4f);

            // Scrolling zooms, within 1 to 10.
            Input.mouseScrollDelta = new Vector2(0, 100);
            EngineLoop.Frame();
            Assert.Equal(4, cam.orthographicSize, 3);
            Input.mouseScrollDelta = new Vector2(0, -1000);
            EngineLoop.Frame();
            Assert.Equal(10, cam.orthographicSize, 3);

            // The view turns from 45 degrees down to straight down over 20 frames, and back; a request during a turn is dropped.
            var script = go.GetComponent<CameraControlScript>();
            script.ChangeCamView();
            EngineLoop.Frames(10);
            script.ChangeCamView();
            EngineLoop.Frames(15);
            Assert.True(Quaternion.Angle(Quaternion.Euler(90, 45, 0), anchor.rotation) < 0.1f);
            script.ChangeCamView();
            EngineLoop.Frames(25);
            Assert.True(Quaternion.Angle(Quaternion.Euler(45, 45, 0), anchor.rotation) < 0.1f);
            Assert.Empty(EngineLoop.Exceptions);
            Object.Destroy(anchor.gameObject);
            EngineLoop.Frame();
        }
    }
}
