/*
 * Checks the frame runner, the tick clock, the reactive value graph, the lockers, the time and
 * plural text helpers, and the weighted random and polar geometry utilities. Each test drives the
 * engine by hand through EngineLoop, so the frame count and the frame deltas fix every expected
 * value. BaseProp.Tick is the step that pushes queued value changes to their dependants, so each
 * check of a reactive value comes after one. The class shares the "Game" collection with the other
 * test classes, so these tests never run alongside them over the shared static state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using common.geom;
using core.scene;
using core.smoother;
using core.x.prop;
using general;
using UnityEngine;
using Utilities;
using Utilities.random;
using Utility.Lockers;
using Utility.Tools;
using utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>The frame loop, the clock, reactive values, locks, text helpers and geometry.</summary>
    [Collection("Game")]
    public class CoreTests
    {
        [Fact]
        public void RunDrivesTicksCoroutinesAndSimpleSteps()
        {
            // Init has to come first so that a Runner instance exists to take ticks and
            // coroutines; the assertion checks that it was made.
            Run.Init();
            Assert.NotNull(Runner.Instance);

            int ticks = 0;
            void Count() => ticks++;
            Run.AddTick(Count);
            // The tick is called once per frame whatever the delta, so ten frames of 0.02 s give
            // ten calls. Removing it afterwards keeps later frames in this test from counting.
            EngineLoop.Frames(10, 0.02f);
            Run.RemoveTick(Count);
            Assert.Equal(10, ticks);

            var steps = new List<string>();
            IEnumerator Routine()
            {
                steps.Add("start");
                yield return null;
                steps.Add("next frame");
                yield return new WaitForSeconds(0.5f);
                steps.Add("after wait");
            }
            // Start runs the routine at once up to its first yield, which is why "start" is
            // already there before any frame.
            Run.Start(Routine());
            Assert.Equal(new[] { "start" }, steps);
            EngineLoop.Frame(0.1f);
            Assert.Equal(2, steps.Count);
            // WaitForSeconds(0.5) counts frame time. Three frames of 0.1 s make only 0.3 s, so
            // nothing new is added; three more reach 0.6 s and the last step runs.
            EngineLoop.Frames(3, 0.1f);
            Assert.Equal(2, steps.Count);
            EngineLoop.Frames(3, 0.1f);
            Assert.Equal("after wait", steps.Last());

            var values = new List<float>();
            // The test expects four calls over five frames: steps of 0.3 summed in float, where
            // the third is 0.90000004 and not 0.9, then a last call that stops at 1, after which
            // the fifth frame adds nothing.
            Run.Simple(values.Add, 0.3f);
            EngineLoop.Frames(5);
            Assert.Equal(new[] { 0.3f, 0.6f, 0.90000004f, 1f }, values);
        }

        [Fact]
        public void TickerCountsDownAndUp()
        {
            // The boot and one frame come before the ticker is used so that the server clock holds
            // a value to build the end time from.
            TestGame.Boot();
            EngineLoop.Frame();
            var countdown = Ticker.CreateCountdown(10);
            var end = new AVar<int>(Ticker.ServerClock.Get() + 3);
            // The timer counts down to a server time 3 s ahead. A second request with the same
            // owner returns the same timer and ignores the new end value, as the next assertion
            // shows.
            var timer = Ticker.GetTimer(this, end, true);
            Assert.Same(timer, Ticker.GetTimer(this, new AVar<int>(0)));
            EngineLoop.Frame();
            Assert.Equal(10, countdown.Get());
            Assert.Equal(3, timer.Get());

            var since = Ticker.TimeSinceStart;
            // AddShift moves the Unix clock on by 5 s without any frame time passing. The
            // countdown falls from 10 to about 5, and the timer falls from 3 to about -2 rather
            // than stopping at zero; each range allows one second for rounding.
            UnixTime.AddShift(5);
            EngineLoop.Frame(0.25f);
            Assert.InRange(countdown.Get(), 4, 5);
            Assert.InRange(timer.Get(), -3, -2);
            // TimeSinceStart follows only the frame delta (0.25 s) and not the 5 s clock shift.
            Assert.Equal(since + 0.25, Ticker.TimeSinceStart, 3);

            UnixTime.AddShift(20);
            EngineLoop.Frame();
            // After a further 20 s shift the countdown stays at 0 instead of going below it.
            Assert.Equal(0, countdown.Get());
        }

        [Fact]
        public void ReactiveValuesFollowTheirSources()
        {
            var a = new AVar<int>(2);
            var b = new AVar<int>(3);
            var sum = AFunc<int>.Of(a, b, (x, y) => x + y);
            var useB = new AVar<bool>(false);
            // MapAuto re-points chosen at whichever value the flag selects: a (2) while false, b
            // (3) once it is true.
            var chosen = useB.MapAuto(u => u ? (Prop<int>)b : a);
            var sunk = new List<int>();
            // MapAction is given the current value first and then every change, so sunk gets 2 and
            // then 10. OnChange reports the (old, new) pair, here (2, 10).
            a.MapAction(sunk.Add);
            var changes = new List<(int, int)>();
            a.OnChange((o, n) => changes.Add((o, n)));
            var list = AList<int>.Of(new List<Prop<int>> { a, b });
            // No derived value is up to date before this Tick; it computes sum 2+3=5, chosen and
            // the list.
            BaseProp.Tick();
            Assert.Equal(5, sum.Get());
            Assert.Equal(2, chosen.Get());
            Assert.Equal(new[] { 2, 3 }, list.Get());

            a.Set(10);
            useB.Set(true);
            // Both Sets take effect together on this Tick: sum becomes 10+3=13 and chosen switches
            // to b.
            BaseProp.Tick();
            Assert.Equal(13, sum.Get());
            Assert.Equal(3, chosen.Get());
            Assert.Equal(new[] { 2, 10 }, sunk);
            Assert.Equal((2, 10), changes.Last());
            Assert.Equal(new[] { 10, 3 }, list.Get());

            Run.Init();
            var source = new AVar<int>(0);
            var target = new AVar<int>();
            // The smoother moves the target toward the source over frames rather than copying it
            // at once. The Ticks around the Set let it see the jump from 0 to 100.
            var smoother = new Smoother(source, target, 1);
            BaseProp.Tick();
            source.Set(100);
            BaseProp.Tick();
            // After 0.5 s of frames the target is partway, strictly between 0 and 100; after 1 s
            // more it has reached 100.
            EngineLoop.Frames(10, 0.05f);
            Assert.InRange(target.Get(), 1, 99);
            EngineLoop.Frames(20, 0.05f);
            Assert.Equal(100, target.Get());
            smoother.Destroy();

            // A value that destroys itself while it settles leaves the values fed from it.
            var seen = new List<int>();
            var v = new AVar<int>(1);
            var w = new AVar<int>(0);
            AFunc<int>.Of(v, w, (x, y) => x + y).MapAction(seen.Add);
            // The destroy happens inside v's own change handler, during the Tick that delivers 2.
            v.MapAction(x => { if (x == 2) v.Destroy(); });
            BaseProp.Tick();
            v.Set(2);
            BaseProp.Tick();
            // Setting w to 5 would make the sum 7, but no 7 reaches seen, so the sum is no longer
            // updated once v is gone.
            w.Set(5);
            BaseProp.Tick();
            Assert.Equal(new[] { 1, 2 }, seen);
        }

        [Fact]
        public void LockerLocksAllButTheExceptions()
        {
            // LockAll locks every locker except the ones passed in; UnlockAll(Movement) below
            // likewise unlocks all but Movement.
            Locker.LockAll(Locker.Ui);
            Assert.True(Locker.Main.Locked && Locker.Movement.Locked && Locker.Interactions.Locked);
            Assert.False(Locker.Ui.Locked);
            Locker.UnlockAll(Locker.Movement);
            Assert.True(Locker.Movement.Locked);
            Assert.False(Locker.Main.Locked || Locker.Interactions.Locked);
            // With no arguments UnlockAll leaves no exception, so Movement is released too.
            Locker.UnlockAll();
            Assert.False(Locker.Movement.Locked);
        }

        [Fact]
        public void TimeTextAndPlurals()
        {
            // 90061 s is 1 day (86400) plus 3661 s, that is 1 h 1 min 1 s. The localized form
            // gives days without padding and the other units padded to two digits.
            Assert.Equal("1д 01ч 01м 01с", 90061.FormatTime());
            // A negative value keeps its sign in front, and the zero day and hour units are left
            // out.
            Assert.Equal("-01м 05с", (-65).FormatTime());
            // 3700 s is 1:01:40. The unlocalized form always shows hours and pads minutes and
            // seconds, even when they are zero.
            Assert.Equal("1:01:40", 3700.FormatTime(localized: false));
            Assert.Equal("1:00:05", 3605.FormatTime(localized: false));
            Assert.Equal("1:00:00", 3600.FormatTime(localized: false));
            // These follow the Russian plural rules. Numbers ending in 1 other than 11 take the
            // first form (21, 101). Numbers ending in 2–4 other than 12–14 take the second form
            // (3, 4). The rest, teens included (11, 112, 0), take the third.
            Assert.Equal("день", 21.RussianDays());
            Assert.Equal("дня", 3.RussianDays());
            Assert.Equal("дней", 112.RussianDays());
            Assert.Equal("дней", 11.RussianDays());
            Assert.Equal("штука", LocaleExt.RussianCount(101));
            Assert.Equal("штуки", LocaleExt.RussianCount(4));
            Assert.Equal("штук", LocaleExt.RussianCount(0));
        }

        [Fact]
        public void WeightedPicksAndPolarGeometry()
        {
            var probs = new[] { new RandProb<string>("rare", 1), new RandProb<string>("common", 99) };
            // A fixed seed makes the 1000 picks repeatable. A weight of 1 in 100 expects about 10
            // rare picks, and the range 1–40 allows for that.
            Random.InitState(7);
            var picks = Enumerable.Range(0, 1000).Select(_ => probs.GetProb()).ToList();
            Assert.InRange(picks.Count(p => p == "rare"), 1, 40);
            // A weight of zero is never chosen, so the only other entry always wins.
            Assert.Equal("only", new[] { new RandProb<string>("none", 0), new RandProb<string>("only", 5) }.GetProb());

            // Scal2VPos turns a Cartesian vector into an angle in degrees and a length: (0, 2)
            // gives 90° and 2.
            var up = GeometryUtilities.Scal2VPos(new Vector2(0, 2));
            Assert.Equal(90, up.A, 3);
            Assert.Equal(2, up.L, 3);
            // Straight down gives 270 rather than -90, so the angles run from 0 to 360.
            Assert.Equal(270, GeometryUtilities.Scal2VPos(new Vector2(0, -1)).A, 3);
            // RootVector adds the two polar vectors: unit vectors at 0° and 90° sum to (1, 1),
            // which is 45° and √2 long.
            var root = new VPos(0, 1).RootVector(new VPos(90, 1));
            Assert.Equal(45, root.A, 3);
            Assert.Equal(Mathf.Sqrt(2), root.L, 3);
            // In a 3-4-5 triangle the angle returned is the right angle, 90°.
            Assert.Equal(90, GeometryUtilities.TriangleAngle(3, 4, 5), 3);

            var a = new BCollider(0, 2, 1.5f);
            var b = new BCollider(90, 1, 1);
            Assert.True(a.CollidesWith(b));
            // The two circles overlap. The overload without ref only reports 0.5 and leaves b
            // where it is, so the ref overload below still finds them touching and moves b clear.
            Assert.Equal(0.5f, GeometryUtilities.MoveCircle(a, b), 3);
            GeometryUtilities.MoveCircle(a, ref b);
            Assert.False(a.CollidesWith(b));
        }
    }
}
