/*
 * Drives the habitat scene with the shipped storyboard through days and nights. It checks what a
 * night's sleep costs and brings, the ending screens, how story messages lock movement and chain
 * into one another, POI pins that disappear once reached, notes for found story items, and the
 * isotope field's radiation. Every test builds its scene through Scene, which by default already
 * plays and reads the two opening messages. It reads further messages through Read and sleeps
 * through Sleep, all timed in frames. The scene is disposed at the end of each test.
 */
using System;
using System.Linq;
using Crust;
using Crust.Player;
using Crust.Story;
using ui.gameInterface.powSwitch;
using ui.trackers;
using UnityEngine;
using UnityEngine.UI;
using Utility.Lockers;
using world.data;
using world.land.environment.enums;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Days and sleep, the story with its flags and POI pins, item discovery, and the isotope field.</summary>
    [Collection("Game")]
    public class DaysStoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a freshly booted
        /// game.
        /// </summary>
        public DaysStoryTests() => TestGame.Boot();

        /// <summary>
        /// The habitat scene with the shipped storyboard, its POI zones and the main camera; unless told otherwise, the opening
        /// story (Start and its task) has been read.
        /// </summary>
        private static Habitat Scene(int day = 1, int rays = 3, float radiation = 0, bool started = true)
        {
            // The day, the rays and the radiation set the scene's starting state, which the tests
            // below vary: day 27 for the rescue, rays 0 for the night.
            var h = new Habitat(radiation: radiation, board: Resources.Load<StoryboardStorage>("Story/Storyboard"), day: day, rays: rays);
            h.Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            foreach (var key in new[] { "Poi_Charger", "Poi_Adapter" })
            {
                var zone = h.Go(key, null, typeof(PoiZone)).GetComponent<PoiZone>();
                // Each zone uses the same key for its POI and for the story message it opens when
                // reached. Both zones sit at (40, 0, 30), away from the player.
                zone._poiKey = zone._onReachStory = key;
                zone.transform.position = new Vector3(40, 0, 30);
            }
            if (started)
            {
                // By 130 frames the opening message has slid in; reading its two messages and
                // waiting 20 frames more leaves movement free again.
                EngineLoop.Frames(130);
                Read(h, 2);
                EngineLoop.Frames(20);
            }
            return h;
        }

        /// <summary>Reads the open story messages, pressing Next on each once it has slid in; gives their headers.</summary>
        private static string[] Read(Habitat h, int count) => Enumerable.Range(0, count).Select(_ =>
        {
            // Twenty frames let the message finish sliding in, because Next does nothing while it
            // is still moving.
            EngineLoop.Frames(20);
            var header = h.FrameHeader.text;
            h.Next.onClick.Invoke();
            return header;
        }).ToArray();

        /// <summary>Accepts the sleep header's offer and lets the night pass.</summary>
        private static void Sleep(Habitat h)
        {
            h.OpenHeader<UiSleepHeader>(InterObjectType.QuestSleep, header => header.Find<Button>("AcceptBtn").onClick.Invoke());
            // The night is given 720 frames (12 × 60) to pass.
            EngineLoop.Frames(12 * 60);
        }

        private static PoiPinPoint[] Pins() => Object.FindObjectsOfType<PoiPinPoint>();

        [Fact]
        public void SleepPassesADayOnTheBatteryFoodMedicineRadiationAndTheSun()
        {
            using var h = Scene(radiation: 700);
            var battery = HabitatManager.BatteryState.SecondsLeft;
            Sleep(h);
            Assert.Equal("СОЛ 2", h.Sol.text);
            // The night takes 82800 s from the battery, 23 hours' worth.
            Assert.Equal(battery - 82800, HabitatManager.BatteryState.SecondsLeft);
            Assert.Equal((5, 0), (HabitatManager.Fridge.Provisions, HabitatManager.Fridge.Medicine));
            // The gauge reads 1 less the dose per 1000, so the 50 left gives 0.95.
            Assert.Equal(0.95f, h.RadGauge.value, 3); // 700 less 400 for the night and 250 for the medicine
            // The sun moves on one day's step of 360/28 degrees from 15.
            Assert.Equal(15 + 360 / 28f, h.Sun.transform.eulerAngles.x, 2);
            Assert.True(h.Sun.enabled && !h.Isotopes.activeSelf);

            // The second day's message holds the game until it is read.
            Assert.Equal("Sol 2", h.FrameHeader.text);
            // For the 120 frames the message stays unread, movement remains locked and the battery
            // does not drain.
            EngineLoop.Frames(120);
            Assert.True(Locker.Movement.Locked);
            Assert.Equal(battery - 82800, HabitatManager.BatteryState.SecondsLeft);
            Read(h, 1);
            EngineLoop.Frames(20);
            Assert.False(Locker.Movement.Locked);
            Assert.Equal(2, Pins().Length); // the crater's and the site's
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SleepWithoutFoodOrBatteryEndsInDeathAndOnTheLastDayInRescue()
        {
            // Each case runs in its own scene. Sleeping on the last food, or on a battery missing
            // 20000 s of the 82800 the night needs, ends the game; sleeping on day 27 ends it with
            // the rescue header.
            foreach (var (day, setUp, header) in new (int, Action, string)[]
            {
                (1, () => HabitatManager.Fridge.Provisions = 1, "Истощение организма"),
                (1, () => HabitatManager.BatteryState.TakeSeconds(20000), "Отказ системы жизнеобеспечения"),
                (27, () => { }, "СПАСЕН!!!"),
            })
            {
                using var h = Scene(day);
                setUp();
                Sleep(h);
                Assert.True(h.End.gameObject.activeSelf);
                Assert.Equal(header, h.EndHeader.text);
                Assert.True(Locker.Movement.Locked);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AtDuskTheStoryTellsOfTheNightAndAtNightTheIsotopeFieldOpensWhileAFedChargerGainsADay()
        {
            using (var h = Scene(day: 11))
            {
                Sleep(h);
                Assert.Equal(new[] { "Dusk", "Night" }, Read(h, 2)); // Dusk's next key raises its flag, whose event tells of the night
                EngineLoop.Frames(20);
                Assert.False(Locker.Movement.Locked);
                Assert.True(h.Sun.enabled && !h.Isotopes.activeSelf);
            }
            using (var h = Scene(day: 13))
            {
                h.Player.PlayerBackpack.AddItem(ResMatType.RecCharger);
                h.Player.PlayerBackpack.AddItem(ResMatType.PowerAdapter);
                Read(h, 1);
                // The charger and adapter are in the backpack before InstallRec is called, so the
                // install can take place.
                h.Scenario.InstallRec();
                var battery = HabitatManager.BatteryState.SecondsLeft;
                Sleep(h);
                // The fed charger adds a whole day, 86400 s, within two seconds of frame rounding,
                // rather than the night costing 82800 s.
                Assert.InRange(HabitatManager.BatteryState.SecondsLeft, battery + 86400 - 2, battery + 86400);
                Assert.True(!h.Sun.enabled && h.Isotopes.activeSelf);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheStoryStartsFollowsItsNextKeysAndPinsAPoiUntilThePlayerReachesIt()
        {
            using var h = Scene(started: false);
            // For the first 100 frames no message has opened yet, so nothing is locked.
            EngineLoop.Frames(100);
            Assert.False(Locker.Movement.Locked);
            EngineLoop.Frames(30);
            Assert.Equal("Landing", h.FrameHeader.text);
            // The opening message locks movement but leaves the UI free, so its Next button can be
            // pressed.
            Assert.True(Locker.Movement.Locked && !Locker.Ui.Locked);

            Assert.Equal(new[] { "Landing", "Task" }, Read(h, 2));
            EngineLoop.Frames(20);
            Assert.False(Locker.Movement.Locked);
            var pin = Assert.Single(Pins());
            var zone = GameObject.Find("Poi_Charger");
            Assert.True(zone.GetComponent<SphereCollider>().enabled);

            // Sending OnTriggerEnter with the player's collider stands in for walking into the
            // zone, which opens the Crater message.
            zone.SendMessage("OnTriggerEnter", h.Player.GetComponent<Collider>());
            EngineLoop.Frame();
            h.Next.onClick.Invoke(); // pressed while the message slides in: nothing happens yet
            EngineLoop.Frames(20);
            Assert.Equal("Crater", h.FrameHeader.text);
            Assert.True(Locker.Movement.Locked);
            EngineLoop.Frames(120);
            // Unity's bool conversion is false for a destroyed object, so the pin was removed once
            // the zone was reached, and the zone's collider was switched off.
            Assert.False(pin);
            Assert.False(zone.GetComponent<SphereCollider>().enabled);
            Read(h, 1);
            EngineLoop.Frames(20);
            Assert.False(Locker.Movement.Locked);

            // A pin reached while it still opens goes all the same.
            Storyteller.Instance.DisplayMessage("Day_2");
            EngineLoop.Frame();
            GameObject.Find("Poi_Adapter").SendMessage("OnTriggerEnter", h.Player.GetComponent<Collider>());
            EngineLoop.Frames(120);
            Assert.Empty(Pins());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PickingUpStoryItemsShowsTheirFoundNotesOnceAndTheirFlagsCallForTheInstall()
        {
            using var h = Scene();
            var bp = h.Player.PlayerBackpack;
            bp.AddItem(ResMatType.RecCharger);
            // The first charger picked up shows its note.
            Assert.True(h.FoundRec.activeSelf);
            h.FoundRec.SetActive(false);
            // A second charger does not show its note again; the portable one shows its own note.
            bp.AddItem(ResMatType.RecCharger);
            bp.AddItem(ResMatType.RecPortable);
            Assert.False(h.FoundRec.activeSelf);
            Assert.True(h.FoundRecPort.activeSelf);
            Assert.False(Locker.Movement.Locked);

            bp.AddItem(ResMatType.PowerAdapter); // both flags set: their event calls for the install
            Assert.True(h.FoundAdapter.activeSelf && h.RecNode.activeSelf);
            Assert.Equal(new[] { "Parts found" }, Read(h, 1));
            EngineLoop.Frames(20);
            // Picking up the same items again raises no new message, so movement stays free.
            bp.AddItem(ResMatType.RecCharger);
            bp.AddItem(ResMatType.PowerAdapter);
            Assert.False(Locker.Movement.Locked);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnIsotopeFieldRaisesRadiationByDistanceAndTheGeigerPlaysItsIntensity()
        {
            // With rays at 0 the sun adds nothing, so any fall in the gauge comes from the field
            // alone.
            using var h = Scene(rays: 0); // at night the ground stands between the player and the sun
            var field = h.Go("Isotope", h.Isotopes.transform, typeof(SphereCollider));
            field.GetComponent<SphereCollider>().radius = 5;
            field.transform.position = new Vector3(0, 0, 20);
            field.AddComponent<IsotopeIrratiation>();
            h.Isotopes.SetActive(true); // the night opens the field
            // Going out through the airlock puts the player outside, where the field can reach
            // them; 120 frames let the scene settle with no dose yet.
            h.Scene.AirlockToggle();
            EngineLoop.Frames(120);
            Assert.Equal((1f, false), (h.RadGauge.value, h.Geiger.isPlaying));

            var body = h.Player.GetComponent<Collider>();
            float Dose(string callback, Vector3 at)
            {
                h.Player.transform.position = at;
                field.SendMessage(callback, body);
                var before = h.RadGauge.value;
                EngineLoop.Frames(60);
                // The dose is the gauge's fall over 60 frames, scaled by 1000; the gauge reads 1
                // less the dose per 1000.
                return (before - h.RadGauge.value) * 1000;
            }
            Assert.InRange(Dose("OnTriggerEnter", new Vector3(0, 0, 25)), 9.9f, 10.1f); // 1² × 10 a second
            Assert.Same(h.GeigerClips[0], h.Geiger.clip);
            // Higher intensities pick later Geiger clips: clip 0 for the faint edge, clip 2 here.
            Assert.InRange(Dose("OnTriggerStay", new Vector3(0, 0, 24)), 89, 91); // 3²: 16 of 50 from the centre
            Assert.Same(h.GeigerClips[2], h.Geiger.clip);
            Assert.InRange(Dose("OnTriggerStay", new Vector3(0, 0, 20)), 249, 251); // 5² at the centre
            Assert.True(h.Geiger.isPlaying);
            // Leaving the field stops both the dose and the Geiger sound.
            Assert.Equal(0f, Dose("OnTriggerExit", new Vector3(0, 0, 26)));
            Assert.False(h.Geiger.isPlaying);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
