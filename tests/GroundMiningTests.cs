/*
 * Covers generating a random ground map, its resource deposits, the saved copy of that map, and
 * mining a deposit into a backpack. Ground builds a GroundRoot the way the scene would set it up,
 * and Clear tears it down together with the prefab assets Ground made. Deposits, Coords and
 * SavedAmount read the map back: they find the live deposits, locate each deposit's tile and slot,
 * and read the saved amounts through reflection. Each test clears SaveSystem.testMap first so that
 * a new map is made, and Clear runs a frame so the destroyed objects are gone before the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using core;
using data.scriptable;
using general.managers;
using general.managers.saves;
using logic;
using TMPro;
using ui.trackers;
using ui.trackers.nodes;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Utilities;
using world.data;
using world.land;
using world.land.data;
using world.land.environment;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>The ground map, its deposits, and mining a deposit into the backpack.</summary>
    [Collection("Game")]
    public class GroundMiningTests
    {
        /// <summary>
        /// Parent of the tile, deposit and rock prefabs made by the most recent Ground call; Clear
        /// destroys it along with whatever it is passed.
        /// </summary>
        private static GameObject _assets;

        /// <summary>The scene's GroundRoot with its inspector values: the tile, deposit and rock prefab assets (kept out
        /// of the scene, as assets are), a field size and the shipped datasheet.</summary>
        internal static GroundRoot Ground(int size = 14)
        {
            // The parent stays inactive, so the prefab objects act as assets: they never wake and
            // they take no part in the scene.
            _assets = new GameObject("Prefab assets");
            _assets.SetActive(false);
            var tile = new GameObject("Tile", typeof(BaseTile));
            var node = new GameObject("ResourceNode", typeof(SphereCollider), typeof(ResourceNodeBase));
            var rock = new GameObject("BlockRock");
            foreach (var g in new[] { tile, node, rock }) g.transform.SetParent(_assets.transform);
            // The prefabs get empty arrays rather than null, so code that loops over meshes or
            // display objects finds nothing to work on.
            Inspector.Set(tile.GetComponent<BaseTile>(), "meshes", new GameObject[0]);
            // The element type of displayObjects is not referenced here, so it is read through
            // reflection to build an empty array of the right type.
            var displays = typeof(ResourceNodeBase).GetField("displayObjects", BindingFlags.NonPublic | BindingFlags.Instance);
            Inspector.Set(node.GetComponent<ResourceNodeBase>(), "displayObjects", Array.CreateInstance(displays.FieldType.GetElementType(), 0));

            // The GroundRoot object stays inactive until every inspector field is set, so that it
            // starts with a complete configuration.
            var go = new GameObject("GroundRoot", typeof(NavMeshSurface));
            go.SetActive(false);
            var ground = go.AddComponent<GroundRoot>();
            ground.layerDatasheet = Resources.Load<WorldLayerDatasheet>("DataLists/_WorldLayer");
            Inspector.Set(ground, "tile", tile.GetComponent<BaseTile>());
            Inspector.Set(ground, "resourceNode", node.GetComponent<ResourceNodeBase>());
            Inspector.Set(ground, "blockRock", rock);
            // The field size is half the map's width: size 14 gives 28 × 28 tiles and size 10
            // gives 20 × 20, as the tests check.
            Inspector.Set(ground, "fieldSize", new int2(size, size));
            go.SetActive(true);
            return ground;
        }

        /// <summary>
        /// Components are turned into their GameObjects before they are destroyed, and the frame
        /// lets Unity's deferred Destroy take effect.
        /// </summary>
        internal static void Clear(params Object[] objects)
        {
            foreach (var o in objects.Append(_assets)) Object.Destroy(o is Component c ? c.gameObject : o);
            EngineLoop.Frame();
        }

        /// <summary>
        /// Deposits are found as children of the ground, so the list holds only the deposits that
        /// are spawned and live.
        /// </summary>
        internal static ResourceNodeBase[] Deposits(GroundRoot ground) => ground.GetComponentsInChildren<ResourceNodeBase>();

        /// <summary>The saved amount of the deposit at (tile, node), as the map reads it back.</summary>
        private static int SavedAmount(int2 tile, int2 node, string list = "TestMapResources")
        {
            // Both members are non-public statics, so they are called through reflection.
            // ResAmountSave is found by name in SaveSystem's assembly.
            const BindingFlags s = BindingFlags.NonPublic | BindingFlags.Static;
            var layer = typeof(SaveSystem).GetMethod("GetResNodeValues", s).Invoke(null, new object[] { list, "ZeroLevel" });
            return (int)layer.GetType().Assembly.GetType("general.managers.saves.data.ResAmountSave")
                .GetMethod("GetAmtByCoords", s).Invoke(null, new[] { tile, node, layer });
        }

        /// <summary>
        /// Works out which slot of its tile a deposit fills by comparing its offset from the tile
        /// with each slot's physical position.
        /// </summary>
        private static (int2 tile, int2 node) Coords(ResourceNodeBase n)
        {
            var tile = n.GetComponentInParent<BaseTile>();
            var local = n.transform.position - tile.transform.position;
            // Single throws unless exactly one slot lies within 0.01 of the offset, so a deposit
            // placed away from every slot fails the test.
            return (tile.CoordKey, BaseTile.NodeCoords.Single(c => math.distance(BaseTile.GetPhysCoord(c), (float3)local) < 0.01f));
        }

        [Fact]
        public void ANewMapIsGeneratedSpawnedAndSaved()
        {
            TestGame.Boot();
            // An empty saved map makes the ground generate a new one, and the fixed seed makes
            // that map the same on every run.
            SaveSystem.testMap = "";
            Random.InitState(6);
            var ground = Ground();
            var sheet = ground.layerDatasheet;

            // 28 x 28 tiles, with the opened areas at level 0 and a rock on every other tile.
            var tiles = ground.GetComponentsInChildren<BaseTile>();
            // Size 14 gives a 28 × 28 map. The origin tile is opened at level 0, and each tile
            // sits at the position PhysTileCoords gives for its key.
            Assert.Equal(28 * 28, tiles.Length);
            Assert.Equal(0, ground.TileData[int2.zero].level);
            Assert.All(tiles, t => Assert.Equal((float3)GroundRoot.PhysTileCoords(t.CoordKey), (float3)t.transform.localPosition));
            // A tile carries exactly one rock when its level is above 0 and none when it is at
            // level 0.
            Assert.All(tiles, t => Assert.Equal(ground.TileData[t.CoordKey].level > 0 ? 1 : 0,
                t.transform.Cast<Transform>().Count(c => c.name == "BlockRock(Clone)")));
            Assert.InRange(ground.TileData.Values.Count(t => t.level == 0), 100, 400);

            // The deposits: one of each material next to the centre, the rest along the arms, in the sheet's weights;
            // each material's amounts add up to at least the sheet's start amount.
            var deposits = Deposits(ground);
            // The bounds are broad so that the test holds for the generated map without fixing
            // exact counts.
            Assert.InRange(deposits.Length, 40, 400);
            var byType = deposits.GroupBy(d => d.ResType()).ToDictionary(g => g.Key, g => g.ToArray());
            // Every material in the datasheet's distribution appears, and no others; the counts
            // then follow the sheet's weights in decreasing order.
            Assert.Equal(sheet.resourcesDistribution.Select(r => r.resType).OrderBy(t => t), byType.Keys.OrderBy(t => t));
            Assert.True(byType[ResMatType.BasicMineral].Length > byType[ResMatType.BasicMetalOre].Length);
            Assert.True(byType[ResMatType.BasicMetalOre].Length > byType[ResMatType.WaterIce].Length);
            foreach (var r in sheet.resourcesDistribution)
            {
                // For each material, exactly one deposit lies in the centre block, where |x| and
                // |y| are both below 2.
                Assert.Single(byType[r.resType], d => Math.Abs(Coords(d).tile.x) < 2 && Math.Abs(Coords(d).tile.y) < 2);
                Assert.InRange(byType[r.resType].Sum(d => d.CurrentAmount), r.startAmt, 2 * r.startAmt);
            }
            // Each new deposit holds its full start amount, and that amount is positive.
            Assert.All(deposits, d => Assert.Equal((d.StartAmt, true), (d.CurrentAmount, d.CurrentAmount > 0)));
            // The arms also fill tiles on the axis strips out from the centre block.
            Assert.Contains(deposits, d => Math.Min(Math.Abs(Coords(d).tile.x), Math.Abs(Coords(d).tile.y)) < 2 &&
                                           Math.Max(Math.Abs(Coords(d).tile.x), Math.Abs(Coords(d).tile.y)) > 1);

            // Registered with the world manager; the map and the deposits' amounts are saved.
            Assert.Same(ground, WorldManager.I.groundRoot);
            // Generation writes the map to testMap as JSON. The saved tile count and deposit count
            // must match what was spawned.
            var saved = JsonUtility.FromJson<GroundLayerData>(SaveSystem.testMap);
            Assert.Equal((new int2(14, 14), 28 * 28, deposits.Length), (saved.fieldSize, saved.tiles.Length, saved.resNodeData.Length));
            foreach (var d in deposits)
            {
                var (tile, node) = Coords(d);
                // A deposit's slot is listed among its tile's blocked coordinates, and the current
                // and start amounts are saved in separate lists.
                Assert.Contains(node, saved.tiles.Single(t => t.coord.Equals(tile)).blockedCoords);
                Assert.Equal((d.CurrentAmount, d.StartAmt), (SavedAmount(tile, node), SavedAmount(tile, node, "TestMapResources_Start")));
            }
            Assert.Empty(EngineLoop.Exceptions);
            Clear(ground);

            // A small field builds its whole map too.
            SaveSystem.testMap = "";
            // The same seed again, now with size 10, checks that a smaller field still produces
            // its full 20 × 20 map.
            Random.InitState(6);
            var small = Ground(10);
            Assert.Equal(20 * 20, small.GetComponentsInChildren<BaseTile>().Length);
            Assert.Empty(EngineLoop.Exceptions);
            Clear(small);
        }

        [Fact]
        public void ASecondStartRebuildsTheSavedMapWithTheMinedAmounts()
        {
            TestGame.Boot();
            SaveSystem.testMap = "";
            var first = Ground();
            // The deposit with the most material is chosen, so that it is sure to survive the two
            // units taken by TryToMine.
            var mined = Deposits(first).OrderByDescending(d => d.CurrentAmount).First();
            Assert.True(mined.TryToMine() && mined.TryToMine());
            // Describe and Rocks turn the deposits and the per-tile child counts into sorted
            // strings, so two maps can be compared whatever their child order.
            string Describe(GroundRoot g) => string.Join(";", Deposits(g).Select(d => (Coords(d), d.ResType(), d.CurrentAmount, d.StartAmt))
                .OrderBy(d => d.ToString()));
            string Rocks(GroundRoot g) => string.Join(";", g.GetComponentsInChildren<BaseTile>()
                .Select(t => (t.CoordKey, t.transform.childCount)).OrderBy(t => t.ToString()));
            var (deposits, rocks, map, at) = (Describe(first), Rocks(first), SaveSystem.testMap, Coords(mined));
            Clear(first);

            // Reloading the saves while testMap still holds the first map makes the second ground
            // rebuild that map instead of generating a new one.
            TestGame.ReloadSaves();
            var second = Ground();
            // Rebuilding leaves the saved JSON as it was. The same slot gives back the deposit
            // that was mined, with two units fewer than its start amount.
            Assert.Equal(map, SaveSystem.testMap);
            Assert.Equal(rocks, Rocks(second));
            Assert.Equal(deposits, Describe(second));
            var again = Deposits(second).Single(d => Coords(d) == at);
            Assert.Equal(mined.StartAmt - 2, again.CurrentAmount);
            Assert.Empty(EngineLoop.Exceptions);
            Clear(second);
        }

        [Fact]
        public void MiningMovesOneUnitPerDelayUntilSwitchedOffFullOrEmpty()
        {
            TestGame.Boot();
            SaveSystem.testMap = "";
            var ground = Ground();
            // The fullest deposit is used, and start must be at least 5 so that every later step
            // below still leaves material in it.
            var node = Deposits(ground).OrderByDescending(d => d.CurrentAmount).First();
            var (tile, cell) = Coords(node);
            int start = node.CurrentAmount;
            Assert.True(start >= 5);

            // A backpack with room for 3: one unit each 0.1 s, with the progress in between, until it is full.
            var small = new VirtualBackpack(3, 0.1f, "Issue6_Small", false);
            var progress = new List<float>();
            small.events.OnProgSub((p, n) => { if (n == node) progress.Add(p); });
            var handler = new List<bool>();
            GameManager.MiningProcess.SwitchMining(node, small, handler.Add);
            // After 3 frames no unit has been delivered yet, but progress has already passed 0.2
            // on its way toward the first unit.
            EngineLoop.Frames(3);
            Assert.Equal(0, small.CurrentAmount());
            Assert.Contains(progress, p => p > 0.2f && p < 1f);
            EngineLoop.Frames(30);
            Assert.Equal(3, small.resItems[node.ResType()]);
            // The handler's last call passes false once the backpack is full. Ten more frames
            // leave the deposit as it was, so mining really stopped.
            Assert.Equal((start - 3, false), (node.CurrentAmount, handler.Last()));
            EngineLoop.Frames(10);
            Assert.Equal(start - 3, node.CurrentAmount);

            // Switched on and off again: mining stops at once.
            var big = new VirtualBackpack(50, 0.1f, "Issue6_Big", false);
            // Calling SwitchMining twice with the same deposit and backpack turns mining on and
            // then off. Eight frames in between deliver exactly one unit.
            GameManager.MiningProcess.SwitchMining(node, big);
            EngineLoop.Frames(8);
            GameManager.MiningProcess.SwitchMining(node, big);
            EngineLoop.Frames(20);
            Assert.Equal(1, big.CurrentAmount());

            // On until the deposit runs out; its amount is saved as it goes.
            GameManager.MiningProcess.SwitchMining(node, big);
            // The deposit ends at 0 and big holds start − 3: its one earlier unit plus the start −
            // 4 that were left in the deposit.
            GameManager.MiningProcess.SwitchMining(node, new VirtualBackpack(50, 100f, "Issue25_Slow", false));
            EngineLoop.Frames(8 * start);
            // The amount saved for the deposit's slot follows the live value down to 0.
            Assert.Equal((start - 3, 0), (big.CurrentAmount(), node.CurrentAmount));
            Assert.Equal(0, SavedAmount(tile, cell));

            // Filled again, it is mined again.
            node.SetAmount(start, 2);
            GameManager.MiningProcess.SwitchMining(node, big);
            EngineLoop.Frames(30);
            Assert.Equal((start - 1, 0), (big.CurrentAmount(), node.CurrentAmount));
            Assert.Empty(EngineLoop.Exceptions);
            Clear(ground);
        }

        [Fact]
        public void TheCoroutineMinerMinesOneDepositAtATimeUntilItIsEmpty()
        {
            TestGame.Boot();
            SaveSystem.testMap = "";
            var ground = Ground();
            // A MiningManager on its own GameObject, driven by coroutines rather than the game's
            // shared mining process.
            var miner = new GameObject("Miner").AddComponent<MiningManager>();
            var nodes = Deposits(ground).Take(2).ToArray();
            nodes[0].SetAmount(5);
            nodes[1].SetAmount(2);
            // The deposits get 5 and 2 units. The two backpacks take a unit every 0.1 s and every
            // 0.25 s.
            var (a, b) = (new VirtualBackpack(50, 0.1f, "Issue25_A", false), new VirtualBackpack(50, 0.25f, "Issue25_B", false));
            var (onA, onB) = (new List<bool>(), new List<bool>());

            // Switched over to a second deposit: the first is no longer mined.
            miner.SwitchMining(nodes[0], a, onA.Add);
            EngineLoop.Frames(3);
            miner.SwitchMining(nodes[1], a, onA.Add);
            miner.SwitchMining(nodes[1], b, onB.Add);
            EngineLoop.Frames(60);
            Assert.Equal(5, nodes[0].CurrentAmount);

            // Emptied: both backpacks are told, and the next switch mines it again once it is filled.
            Assert.Equal((2, false, false), (a.CurrentAmount(), onA.Last(), onB.Last()));
            // Filling the emptied deposit with one unit and switching again lets a mine it, so a
            // ends at 3.
            nodes[1].SetAmount(1);
            miner.SwitchMining(nodes[1], a, onA.Add);
            EngineLoop.Frames(30);
            Assert.Equal((3, false), (a.CurrentAmount(), onA.Last()));
            Assert.Empty(EngineLoop.Exceptions);
            Clear(ground, miner);
        }

        [Fact]
        public void TheDepositsPinShowsItsMaterialAndAmountAndSwitchesMining()
        {
            TestGame.Boot();
            SaveSystem.testMap = "";
            // The pin is a screen-space UI element, so the scene needs a main camera.
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var ground = Ground();
            var (hud, player, _) = TestGame.Hud();
            var figure = new GameObject("Figure", typeof(Animator)).GetComponent<Animator>();
            var node = Deposits(ground).OrderByDescending(d => d.CurrentAmount).First();
            int start = node.CurrentAmount;

            // Showing the HUD pin for one deposit places a ResourcePinPointNode on the tracker's
            // pivot point, possibly a few frames later.
            hud.SetInterPinPoint(new List<InterObject> { node }, Vector3.up, new InterDataPack(node, player, figure));
            Assert.True(EngineLoop.RunUntil(() => hud.GetComponentInChildren<ResourcePinPointNode>(), 60));
            var pin = hud.GetComponentInChildren<ResourcePinPointNode>();
            Assert.Same(hud.GetComponentInChildren<ConfigurableTracker>().transform.Find("Pivot Point"), pin.transform.parent);
            // The icon sprite is named after the material type, and the info text shows the
            // current amount.
            Assert.Equal(node.ResType().ToString(), pin.transform.FindComponentChild<Image>("Icon").sprite.name);
            var info = pin.transform.FindComponentChild<TMP_Text>("InfoText");
            Assert.Equal(start.ToString(), info.text);
            Assert.Equal(0.877f, pin.transform.FindComponentChild<Image>("R_Fill_R").fillAmount, 3);

            // Its button switches mining on: the figure drills, the amount and the gauges follow; pressed again, it stops.
            pin.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(90);
            Assert.True(figure.GetBool("MineDrill"));
            Assert.Equal(1, player.CurrentAmount());
            Assert.Equal((start - 1).ToString(), info.text);
            Assert.InRange(pin.transform.FindComponentChild<Image>("ProgGauge").fillAmount, 0.01f, 0.754f);
            Assert.True(pin.transform.FindComponentChild<Image>("R_Fill_R").fillAmount < 0.877f);
            // A second click switches mining off. The flag clears, and both the backpack and the
            // deposit keep their amounts.
            pin.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(90);
            Assert.False(figure.GetBool("MineDrill"));
            Assert.Equal((1, start - 1), (player.CurrentAmount(), node.CurrentAmount));

            // Two deposits in range: the old pin goes, the new one grows a branch of its own size for each deposit.
            var other = Deposits(ground).First(d => d != node);
            // Showing two deposits replaces the single pin with one tracker that has a branch node
            // for each deposit.
            hud.SetInterPinPoint(new List<InterObject> { node, other }, Vector3.up, new InterDataPack(node, player, figure));
            Assert.True(EngineLoop.RunUntil(() => hud.GetComponentsInChildren<ResourcePinPointNode>().Length == 2, 60));
            EngineLoop.Frames(30);
            Assert.Single(hud.GetComponentsInChildren<ConfigurableTracker>());
            var branches = hud.GetComponentsInChildren<ConfigurableTrackerNode>();
            // Angles are brought into [−180, 180), so the branches read −90 and 90 however Unity
            // reports the Euler angle.
            Assert.Equal(new[] { -90f, 90f }, branches.Select(b => Mathf.Round((b.transform.localEulerAngles.z + 180) % 360 - 180)));
            Assert.All(branches, b => Assert.Equal(new Vector2(100, 75), b.GetComponent<RectTransform>().sizeDelta));
            // The branches keep the order of the deposit list: the first branch's icon names the
            // first deposit's material.
            Assert.Equal(new[] { node.ResType(), other.ResType() }.Select(t => t.ToString()), branches.Select(b =>
                b.transform.Find("Pivot Point").GetComponentInChildren<ResourcePinPointNode>().transform.FindComponentChild<Image>("Icon").sprite.name));
            Assert.Empty(EngineLoop.Exceptions);
            Clear(ground, hud, cam, figure);
        }
    }
}
