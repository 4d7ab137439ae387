/*
 * Drives building and power end to end, mostly through the HUD, by invoking pointer handlers
 * directly and running EngineLoop frames so animations and destruction can finish. Ground boots
 * the game, moves to a map layer numbered by the test so saved construction states never mix
 * between tests, seeds Random so the generated ground repeats, and picks a free tile. Player
 * assembles the smallest player hierarchy that PlayerController and the HUD accept. End puts the
 * layer back to 0, clears what the test made and fails on any exception logged along the way. The
 * power test reads the private grid by reflection and listens to the log for neighbour messages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using core.ui;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using logic.crafting.data;
using player;
using TMPro;
using ui.building;
using ui.gameInterface.inventory;
using ui.inventory;
using ui.trackers.nodes;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Utilities;
using Utilities.tools;
using world.building.data;
using world.building.scene;
using world.building.ui;
using world.data;
using world.land;
using world.land.environment.build.data;
using world.power;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>Building on the ground: build spots, the catalogue, construction, restore; and the power grid.</summary>
    [Collection("Game")]
    public class BuildingPowerTests
    {
        /// <summary>
        /// Single throws when no plan, or more than one, has the name, so a renamed or duplicated
        /// plan fails right here.
        /// </summary>
        private static BuildingPlan Plan(string name) => DataPrefabManager.I.buildingPlanStorage.BuildingPlans.Single(p => p.name == name);

        /// <summary>A new ground on a map layer of the test's own; a free tile with one deposit on it.</summary>
        private static (GroundRoot, BaseTile) Ground(int layer)
        {
            TestGame.Boot();
            SaveSystem.testMap = "";
            WorldManager.currentMapLayer = layer;
            // A fixed seed gives the same generated ground on every run, so the chosen tile and
            // its deposit stay in place.
            Random.InitState(8);
            var ground = GroundMiningTests.Ground();
            // The tile is off the origin, unblocked, at level 0 and has exactly one blocked
            // coordinate; the first test's count of 15 free nodes depends on this choice. First
            // throws if no tile qualifies.
            return (ground, ground.GetComponentsInChildren<BaseTile>().First(t => !t.CoordKey.Equals(int2.zero) && !t.blocked &&
                ground.TileData[t.CoordKey].level == 0 && ground.TileData[t.CoordKey].blockedCoords.Count == 1));
        }

        /// <summary>The scene's player standing on the tile, and the HUD it hands its backpack to.</summary>
        private static (GameCanvasScript, PlayerController, PlayerBackpack) Player(BaseTile tile)
        {
            var (hud, _, _) = TestGame.Hud(byPlayer: true);
            // The children and components are made before PlayerController is added, because
            // AddComponent runs its Awake at once; the frame afterwards lets Start run.
            var p = new GameObject("Player", typeof(NavMeshAgent));
            var anchor = TestGame.Child("FigurineAnchor", p.transform);
            new GameObject("Figure", typeof(Animator)).transform.SetParent(anchor);
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.SetParent(TestGame.Child("Camera_Anchor", p.transform));
            p.transform.position = tile.GetWorldPosition();
            var player = p.AddComponent<PlayerController>();
            EngineLoop.Frame();
            return (hud, player, hud.GetComponentInChildren<PlayerBackpack>());
        }

        private static void End(params Object[] objects)
        {
            // Later tests that do not pick a layer start again from layer 0.
            WorldManager.currentMapLayer = 0;
            GroundMiningTests.Clear(objects);
            Assert.Empty(EngineLoop.Exceptions);
        }

        private static BuildingFooterUi OpenFooter(GameCanvasScript hud)
        {
            hud.transform.FindComponentChild<Toggle>("BuildBtn_Act").OnPointerClick(null);
            // Thirty frames let the footer finish sliding in before it is looked up.
            EngineLoop.Frames(30);
            return hud.GetComponentInChildren<BuildingFooterUi>();
        }

        private static ColliderSelector[] Spots()
        {
            // One frame first, so spots that the last change destroyed are gone and new ones exist
            // before the search.
            EngineLoop.Frame();
            return Object.FindObjectsOfType<ColliderSelector>();
        }

        /// <summary>The catalogue's elements, once it has come in.</summary>
        private static Transform[] Catalogue(GameCanvasScript hud) =>
            Assert.Single(hud.GetComponentsInChildren<BuildingCatalogueUi>()).transform.FindTransform("Grid").Cast<Transform>().ToArray();

        /// <summary>
        /// Gives text like "BasicMetal 2": the icon's sprite name, then the shown count.
        /// </summary>
        private static string Shown(ResourceItemElement e) => e.transform.FindComponentChild<Image>("ResIcon").sprite.name + " " +
                                                                e.transform.FindComponentChild<TMP_Text>("ResIconCount").text;

        [Fact]
        public void TheBuildFooterShowsSpotsOnThePlayersTileAndAChosenSpotOpensTheCatalogue()
        {
            var (ground, tile) = Ground(81);
            var (hud, player, _) = Player(tile);
            var footer = OpenFooter(hud);

            // Small: a spot on each free node of the tile the player stands on; a click stores it and opens the catalogue.
            footer.transform.FindComponentChild<Toggle>("BtnSmall").OnPointerClick(null);
            var free = BaseTile.NodeCoords.Where(n => !ground.TileData[tile.CoordKey].NodeBlocked(n)).ToArray();
            Assert.Equal(15, free.Length);
            // Spots come back in no set order, so both sides are sorted by their text form before
            // the positions are compared.
            Assert.Equal(free.Select(n => tile.GetPhysSquareCoord(n)).OrderBy(v => v.ToString()), Spots().Select(s => s.transform.position).OrderBy(v => v.ToString()));
            // Out of reach of every free tile the spots go; back on the same tile they come again.
            var stand = player.transform.position;
            // A point this far away is out of reach of every tile of the generated ground.
            player.transform.position = new Vector3(1000, 0, 1000);
            Assert.Empty(Spots());
            player.transform.position = stand;
            Assert.Equal(free.Length, Spots().Length);
            var spot = Spots().Single(s => s.transform.position == tile.GetPhysSquareCoord(free[4]));
            spot.onPointerUp.Invoke();
            Assert.Equal((tile.CoordKey, free[4]), (BuildingManager.I.SelectedMainCoord, BuildingManager.I.SelectedNodeCoords));
            EngineLoop.Frames(30);
            Assert.Equal(new[] { "solar_panel" }, Catalogue(hud).Select(e => e.FindComponentChild<TMP_Text>("NameText").text));

            // A second spot: its own catalogue is shown and the first one is gone.
            var first = hud.GetComponentInChildren<BuildingCatalogueUi>();
            Spots().Single(s => s.transform.position == tile.GetPhysSquareCoord(free[5])).onPointerUp.Invoke();
            EngineLoop.Frames(30);
            Assert.True(first == null);
            Assert.Equal(new[] { "solar_panel" }, Catalogue(hud).Select(e => e.FindComponentChild<TMP_Text>("NameText").text));

            // A spot chosen while the last catalogue still slides in: that one slides out and is gone.
            Spots().Single(s => s.transform.position == tile.GetPhysSquareCoord(free[6])).onPointerUp.Invoke();
            // Two frames leave this catalogue partway through its slide when the next spot is
            // chosen.
            EngineLoop.Frames(2);
            // The newest catalogue is the last child, so Last picks the one that is still sliding.
            var sliding = hud.GetComponentsInChildren<BuildingCatalogueUi>().Last();
            Spots().Single(s => s.transform.position == tile.GetPhysSquareCoord(free[7])).onPointerUp.Invoke();
            EngineLoop.Frames(30);
            Assert.True(sliding == null);
            Assert.Equal(new[] { "solar_panel" }, Catalogue(hud).Select(e => e.FindComponentChild<TMP_Text>("NameText").text));

            // Medium: one spot over the whole tile; a click stores the tile (node (0,0) stands for the whole tile).
            footer.transform.FindComponentChild<Toggle>("BtnSmall").OnPointerClick(null);
            EngineLoop.Frames(30);
            Assert.Empty(hud.GetComponentsInChildren<BuildingCatalogueUi>());
            footer.transform.FindComponentChild<Toggle>("BtnMed").OnPointerClick(null);
            var whole = Assert.Single(Spots());
            // The single spot sits at the tile's centre and is scaled to 4 by 4 across the ground.
            Assert.Equal(((Vector3)tile.GetWorldPosition(), new Vector3(4, 1, 4)), (whole.transform.position, whole.transform.localScale));
            whole.onPointerUp.Invoke();
            Assert.Equal((tile.CoordKey, int2.zero), (BuildingManager.I.SelectedMainCoord, BuildingManager.I.SelectedNodeCoords));
            EngineLoop.Frames(30);
            Assert.Equal(new[] { "forge" }, Catalogue(hud).Select(e => e.FindComponentChild<TMP_Text>("NameText").text));

            // Showing the backpack closes the build footer.
            footer.transform.FindComponentChild<Toggle>("BtnMed").OnPointerClick(null);
            hud.transform.FindComponentChild<Toggle>("BackpackBtn_Act").OnPointerClick(null);
            EngineLoop.Frames(30);
            Assert.True(footer == null);
            Assert.False(hud.transform.FindComponentChild<Toggle>("BuildBtn_Act").isOn);
            Assert.Empty(Spots());
            End(ground, hud, player);
        }

        [Fact]
        public void TheCatalogueListsThePlansAndPlacesTheChosenOnesBlueprint()
        {
            var (ground, tile) = Ground(82);
            var (hud, player, _) = Player(tile);
            var footer = OpenFooter(hud);
            footer.transform.FindComponentChild<Toggle>("BtnSmall").OnPointerClick(null);
            var node = BaseTile.NodeCoords.First(n => !ground.TileData[tile.CoordKey].NodeBlocked(n));
            Spots().Single(s => s.transform.position == tile.GetPhysSquareCoord(node)).onPointerUp.Invoke();
            EngineLoop.Frames(30);

            // The small plans with their icon, ingredients and total time (2 s for each of 3 items).
            var element = Assert.Single(Catalogue(hud));
            // "0:06" is minutes and seconds: 2 metal plus 1 solar cell makes 3 items, at 2 s each.
            Assert.Equal(("solar_panel", "0:06"), (element.FindComponentChild<TMP_Text>("NameText").text, element.FindComponentChild<TMP_Text>("TimeText").text));
            Assert.Equal("solar_panel", element.FindComponentChild<Image>("Build Icon").sprite.name);
            Assert.Equal(new[] { "BasicMetal 2", "BasicSolarCell 1" },
                element.FindTransform("Intake_Items_Segment").GetComponentsInChildren<ResourceItemElement>().Select(Shown));

            // Chosen: its blueprint stands on the spot, the node is blocked, the state saved and the build UI closed.
            element.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(30);
            var site = Assert.Single(tile.GetComponentsInChildren<BuildingBlueprint>());
            Assert.Equal(tile.GetPhysSquareCoord(node), site.transform.position);
            Assert.Same(MaterialPrefabManager.I.blueprint, site.GetComponentInChildren<MeshRenderer>().sharedMaterial);
            // A blueprint lacks the "Behaviours" child of a working building, so it does nothing
            // until it is built.
            Assert.Null(site.transform.FindTransform("Behaviours"));
            Assert.True(ground.TileData[tile.CoordKey].NodeBlocked(node));
            // The state is keyed by the layer and the site's tile and node pair; fresh it has no
            // progress and nothing built in.
            var saved = SaveSystem.GetConstructionState(WorldManager.I.CurrentMapLayerKey, site.CoordPair());
            Assert.Equal((Plan("Solar Panel").id, node, false, 0f, 0), (saved.id, saved.nodeCoord, saved.isComplete, saved.currentItemProgress, saved.builtInResources.Length));
            // As the layer is the test's own, this site is its only saved state.
            Assert.Equal(Plan("Solar Panel").id, SaveSystem.GetConstructionStates(WorldManager.I.CurrentMapLayerKey).Single().id);
            Assert.True(footer == null);
            Assert.Empty(hud.GetComponentsInChildren<BuildingCatalogueUi>());
            Assert.Empty(Spots());
            End(ground, hud, player);
        }

        [Fact]
        public void MaterialsGivenToTheSiteAreBuiltInOneByOneWhileThePlayerIsThere()
        {
            var (ground, tile) = Ground(83);
            var (hud, player, panel) = Player(tile);
            var plan = Plan("Solar Panel");
            var node = BaseTile.NodeCoords.First(n => !ground.TileData[tile.CoordKey].NodeBlocked(n));
            // Placed directly, without the footer or catalogue, so the test starts from a standing
            // blueprint.
            BuildingManager.I.PlaceBuilding(plan, new ConstructionState(plan.id, tile.CoordKey, node), false);
            var site = tile.GetComponentInChildren<BuildingBlueprint>();
            var at = site.CoordPair();
            // Read again on every call, so each check sees what was last saved.
            ConstructionState Saved() => SaveSystem.GetConstructionState(WorldManager.I.CurrentMapLayerKey, at);
            var progress = new List<float>();
            // Every progress value is recorded; each finished item reaches 1, which the end of the
            // test counts.
            site.events.OnProgressChangeSub(progress.Add);
            BuidingConstructionHeaderMono OpenSite()
            {
                // SendMessage calls the player's trigger handler as if it had walked into the
                // site's collider.
                player.SendMessage("OnTriggerEnter", site.GetComponent<Collider>());
                // RunUntil gives up after 60 frames, so a pin point that never appears fails here
                // instead of hanging.
                Assert.True(EngineLoop.RunUntil(() => hud.GetComponentInChildren<ConstructionPinPointNode>(), 60));
                hud.GetComponentInChildren<ConstructionPinPointNode>().GetComponent<Button>().OnPointerClick(null);
                EngineLoop.Frames(30);
                return hud.GetComponentInChildren<BuidingConstructionHeaderMono>();
            }

            // The site's backpack takes only what the plan lacks.
            player.PlayerBackpack.AddItem(ResMatType.BasicMetal, 3);
            player.PlayerBackpack.AddItem(ResMatType.BasicSolarCell, 1);
            var header = OpenSite();
            BackpackTests.Transfer(panel, ResMatType.BasicMetal, 3, panel);
            BackpackTests.Transfer(panel, ResMatType.BasicSolarCell, 1, panel);
            var siteBackpack = site.GetBackpackStorages()[0];
            // The player offered 3 metal, but the plan needs only 2, so the site keeps 2 and 1 is
            // left with the player.
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.BasicMetal] = 2, [ResMatType.BasicSolarCell] = 1 }, siteBackpack.resItems);
            Assert.Equal(1, player.PlayerBackpack.resItems[ResMatType.BasicMetal]);
            // A second give of metal finds no room: the amount selector stays closed.
            BackpackTests.Pick(panel, ResMatType.BasicMetal);
            // With no room left for metal, the amount slider's group stays non-interactable and
            // nothing more can be sent.
            Assert.False(panel.transform.FindComponentChild<Slider>("AmountSlider").GetComponentInParent<CanvasGroup>().interactable);

            // Build: one item taken in and built over 2 s, the rest shown as still needed.
            header.transform.FindComponentChild<Button>("BuildBtn").OnPointerClick(null);
            EngineLoop.Frames(60);
            // Sixty frames cover roughly half of the first item's 2 s; the wide range leaves room
            // for frame timing.
            Assert.InRange(Saved().currentItemProgress, 0.3f, 0.7f);
            Assert.Equal(new[] { new RecipeComponent(ResMatType.BasicMetal, 1) }, Saved().builtInResources);
            // The metal being built came out of the site's backpack: 3 items went down to 2.
            Assert.Equal(2, siteBackpack.CurrentAmount());
            // Still needed is the whole recipe less what is built in: metal 2 − 1 = 1, solar cell
            // 1.
            Assert.Equal(new[] { "BasicMetal 1", "BasicSolarCell 1" },
                header.transform.FindTransform("ResourceLeft_Grid").GetComponentsInChildren<ResourceItemElement>().Select(Shown));

            // Closing the backpack closes the site's screen, which stops the construction; so does leaving.
            hud.transform.FindComponentChild<Toggle>("BackpackBtn_Act").OnPointerClick(null);
            EngineLoop.Frames(30);
            // Read after the screen has closed; if construction were still running it would move
            // on during the next 60 frames.
            var stopped = Saved().currentItemProgress;
            EngineLoop.Frames(60);
            Assert.Equal(stopped, Saved().currentItemProgress);
            hud.GetComponentInChildren<ConstructionPinPointNode>().GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(30);
            hud.GetComponentInChildren<BuidingConstructionHeaderMono>().transform.FindComponentChild<Button>("BuildBtn").OnPointerClick(null);
            EngineLoop.Frames(10);
            // Ten frames after reopening and pressing build, progress has grown again.
            Assert.True(Saved().currentItemProgress > stopped);
            player.SendMessage("OnTriggerExit", site.GetComponent<Collider>());
            EngineLoop.Frame();
            stopped = Saved().currentItemProgress;
            EngineLoop.Frames(60);
            Assert.Equal(stopped, Saved().currentItemProgress);

            // Back and built to the end: the finished building replaces the blueprint and holds the site's coordinates.
            header = OpenSite();
            header.transform.FindComponentChild<Button>("BuildBtn").OnPointerClick(null);
            // Finishing destroys the blueprint; up to 1000 frames are allowed for the rest of the
            // build.
            Assert.True(EngineLoop.RunUntil(() => site == null, 1000));
            // Three completions: two metal and one solar cell, matching the plan's 3 items.
            Assert.Equal(3, progress.Count(p => p == 1f));
            Assert.True(Saved().isComplete);
            // Unity names an instantiated prefab with "(Clone)" after it; it is made a child of
            // the tile.
            var building = Assert.Single(tile.transform.Cast<Transform>(), t => t.name == "Solar Panel(Clone)");
            Assert.Null(building.GetComponent<BuildingBlueprint>());
            Assert.Equal(tile.GetPhysSquareCoord(node), building.position);
            // Compared as JSON text, so the coordinate values are what must match.
            Assert.Equal(at.ToJson(), building.GetComponentInChildren<SolarPowerGenTest>().GetCoords().ToJson());
            End(ground, hud, player);
        }

        [Fact]
        public void AReloadRebuildsTheSavedBuildingsAndSites()
        {
            var (first, tile) = Ground(84);
            var plan = Plan("Solar Panel");
            // Two free nodes of one tile: the first gets a finished building, the second a site
            // with one metal built in.
            var nodes = BaseTile.NodeCoords.Where(n => !first.TileData[tile.CoordKey].NodeBlocked(n)).Take(2).ToArray();
            BuildingManager.I.PlaceBuilding(plan, new ConstructionState(plan.id, tile.CoordKey, nodes[0], true), false);
            BuildingManager.I.PlaceBuilding(plan, new ConstructionState(plan.id, tile.CoordKey, nodes[1], false, 0f, new RecipeComponent(ResMatType.BasicMetal, 1)), false);
            var site = tile.GetComponentInChildren<BuildingBlueprint>();
            site.GetBackpackStorages()[0].AddItem(ResMatType.BasicSolarCell);
            // The tag is kept so the site's container can be taken out of the registry below.
            var siteTag = site.GetBackpackStorages()[0].Tag;
            GroundMiningTests.Clear(first);

            // A second start over the same folder: the save system reads its containers anew, nothing is registered.
            ((IDictionary)typeof(BackpackStorageManager).GetField("_vbpDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Remove(siteTag);
            TestGame.ReloadSaves();
            var second = GroundMiningTests.Ground();
            tile = second.GetComponentsInChildren<BaseTile>().Single(t => t.CoordKey.Equals(tile.CoordKey));
            // The new ground blocks both nodes again from the saved states alone.
            Assert.All(nodes, n => Assert.True(second.TileData[tile.CoordKey].NodeBlocked(n)));
            // One frame for the restored buildings and sites to finish setting up.
            EngineLoop.Frame();

            // The finished building, with its coordinates; the site, with what was built in and what it was given.
            var building = tile.transform.Cast<Transform>().Single(t => t.position == tile.GetPhysSquareCoord(nodes[0]));
            Assert.Null(building.GetComponent<BuildingBlueprint>());
            Assert.Equal(new Pair<int2, int2>(tile.CoordKey, nodes[0]).ToJson(), building.GetComponentInChildren<SolarPowerGenTest>().GetCoords().ToJson());
            site = Assert.Single(tile.GetComponentsInChildren<BuildingBlueprint>());
            Assert.Equal(tile.GetPhysSquareCoord(nodes[1]), site.transform.position);
            Assert.Equal(new[] { new RecipeComponent(ResMatType.BasicMetal, 1) }, site.builtInComponents);
            var siteBackpack = site.GetBackpackStorages()[0];
            Assert.Equal(new Dictionary<ResMatType, int> { [ResMatType.BasicSolarCell] = 1 }, siteBackpack.resItems);
            // Free space is what the plan still needs: metal 2 − 1 built in = 1, solar cell 1 − 1
            // given = 0.
            Assert.Equal((1, 0), (siteBackpack.GetFreeSpace(ResMatType.BasicMetal), siteBackpack.GetFreeSpace(ResMatType.BasicSolarCell)));
            End(second);
        }

        [Fact]
        public void GeneratorsJoinTheGridWithTheirCoordinatesAndLeaveIt()
        {
            TestGame.Boot();
            // The grid is a private field of PowerManager, read by reflection to get its total.
            var grid = (PowerGrid)typeof(PowerManager).GetField("_singlePowerGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PowerManager.I);
            var neighbours = new List<string>();
            // Only messages ending in "is in the grid" are kept: the grid logs one for each
            // neighbour a new generator finds.
            Application.LogCallback onLog = (m, _, _) => { if (m.EndsWith("is in the grid")) neighbours.Add(m); };
            Application.logMessageReceived += onLog;
            // A finished solar panel, handed its coordinates as BuildingManager does.
            SolarPowerGenTest Panel(int2 tile, int2 node, int power)
            {
                // The generator sits on a child of the prefab root, so later the root is reached
                // through its parent.
                var gen = Object.Instantiate(Plan("Solar Panel").prefab).GetComponentInChildren<SolarPowerGenTest>();
                gen.SetCoords(tile, node);
                gen.currentTestPower = power;
                return gen;
            }

            // Three panels: the second touches the first across the tiles' border, the third stands apart.
            int before = grid.TotalPowerProvided;
            var a = Panel(new int2(2, 2), new int2(2, 1), 10);
            // Tile (3,2) is next to (2,2) along x, and node x −2 lies at the near edge of a's node
            // x 2 in the same row, so the two touch across the border.
            var b = Panel(new int2(3, 2), new int2(-2, 1), 15);
            var far = Panel(new int2(6, 6), new int2(1, 1), 5);
            EngineLoop.Frame();
            // 10 + 15 + 5 = 30 more than before.
            Assert.Equal(before + 30, grid.TotalPowerProvided);
            // Only the pair a and b produced a message; the far panel found no neighbour.
            Assert.Equal(new[] { $"Power generator {a.GetCoords()} with coords {b.GetCoords()} is in the grid" }, neighbours);
            b.currentTestPower = 25;
            EngineLoop.Frame();
            // The grid picks up b's new power on the next frame: 10 + 25 + 5 = 40.
            Assert.Equal(before + 40, grid.TotalPowerProvided);

            // The first one removed: its power and its place are forgotten.
            Object.Destroy(a.transform.parent.gameObject);
            EngineLoop.Frame();
            // 40 − 10 = 30 once a's root is gone.
            Assert.Equal(before + 30, grid.TotalPowerProvided);
            // Node (1,1) lies beside a's old node (2,1) on the same tile, so a still-registered a
            // would have given a second message.
            var next = Panel(new int2(2, 2), new int2(1, 1), 0);
            EngineLoop.Frame();
            Assert.Single(neighbours);

            // Unsubscribing keeps later tests' log messages out of this list.
            Application.logMessageReceived -= onLog;
            End(b.transform.parent, far.transform.parent, next.transform.parent);
        }
    }
}
