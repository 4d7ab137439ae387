using System.Linq;
using general.managers.saves;
using player;
using TMPro;
using ui.gameInterface.powSwitch;
using ui.trackers;
using ui.trackers.nodes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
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
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
