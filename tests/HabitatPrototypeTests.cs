/*
 * Drives the prototype land map and round habitats through their click and menu handlers, and
 * checks what appears on screen. Scene builds a camera, a land map whose tile prefab is also the
 * one clickable tile, and a HUD canvas whose children carry the names the legacy scripts look up.
 * The statics hold these objects between Scene and Clear. Clear destroys every clickable tile's
 * root and the shared objects, then runs a frame so that Destroy completes. The reveal test checks
 * the ring-by-ring spread and the grid edge, the habitat test checks the editor's part buttons,
 * and the corridor test checks the chain of hallway elements.
 */
using System.Linq;
using core.ui;
using core.ui.legacy;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>The prototype map and habitats: the tile popup, the segment reveal, the habitat editor, the corridor.</summary>
    [Collection("Game")]
    public class HabitatPrototypeTests
    {
        /// <summary>
        /// Set by Scene and destroyed by Clear, so each test starts from a scene of its own.
        /// </summary>
        private static GameObject _cam, _hud, _map, _tile;

        /// <summary>The prototype scene: a camera, the HUD canvas with the legacy popup and habitat menus, the land map
        /// and one land tile (also the map's tile prefab).</summary>
        private static (GameCanvasLegacy legacy, Land_Map_Script map) Scene()
        {
            TestGame.Boot();
            _cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            _cam.transform.position = new Vector3(0, 10, -10);
            _cam.transform.LookAt(Vector3.zero);
            _tile = new GameObject("Land_Tile", typeof(BoxCollider), typeof(ObjectClickEventScript));
            _map = new GameObject("Land_Map");
            // The map object stays inactive until its tile prefab and centre are set, so the map
            // script wakes with them in place.
            _map.SetActive(false);
            var map = _map.AddComponent<Land_Map_Script>();
            map.basicTile = _tile;
            map.centerPosition = new Vector2Int(3, 0);
            _map.SetActive(true);

            // The canvas is inactive while its children are added, so GameCanvasScript finds its
            // ui, tracker and notice canvases when it wakes.
            _hud = new GameObject("Game_Canvas", typeof(RectTransform), typeof(Canvas));
            _hud.SetActive(false);
            var hud = _hud.AddComponent<GameCanvasScript>();
            var ui = Child("Ui_Canvas", _hud.transform);
            Child("Footer_Screen", Child("Footer", ui));
            Inspector.Set(hud, "uiCanvas", ui);
            Inspector.Set(hud, "trackerCanvas", Child("Tracker_Canvas", _hud.transform));
            Inspector.Set(hud, "noticeCanvas", Child("Notice_Canvas", _hud.transform));
            Child("Tile_Popup_Menu", _hud.transform);
            Child("Buttons_Anchor", _hud.transform);
            Child("Habitat_Edit_Menu", _hud.transform).gameObject.SetActive(false);
            var grid = Child("Part_Selection_Grid", _hud.transform);
            // Five part buttons under the selection grid; the editor test resizes them when a part
            // is chosen.
            for (int i = 0; i < 5; i++) Child("Part_" + i, grid).gameObject.AddComponent<Button>();
            _hud.SetActive(true);
            EngineLoop.Frame();
            return (hud.gameCanvasLegacy, map);
        }

        /// <summary>
        /// Creates a RectTransform child. SetParent with false keeps local values, so the child
        /// sits at its parent's origin.
        /// </summary>
        private static Transform Child(string name, Transform parent)
        {
            var rt = new GameObject(name, typeof(RectTransform)).transform;
            rt.SetParent(parent, false);
            return rt;
        }

        private static void Clear(params GameObject[] more)
        {
            // Destroys the root of every clickable object, which includes the spawned tiles and
            // habitats, as well as any extra objects passed in.
            foreach (var go in Object.FindObjectsOfType<ObjectClickEventScript>().Select(c => c.gameObject).Concat(more))
                Object.Destroy(go.transform.root.gameObject);
            foreach (var go in new[] { _cam, _hud, _map, _tile }) Object.Destroy(go);
            EngineLoop.Frame();
        }

        [Fact]
        public void ClickingATileShowsItsPopupAndRevealRaisesTheTilesRingByRing()
        {
            var (legacy, map) = Scene();
            var popup = (RectTransform)_hud.transform.Find("Tile_Popup_Menu");
            EngineLoop.Frame();
            // Before any click the popup is parked at (−500, −500), off screen.
            Assert.Equal(new Vector2(-500, -500), popup.anchoredPosition);

            // The tile at world (4, 0, 2) lies in segment (2, 1), since segments here are 2 world
            // units apart.
            _tile.transform.position = new Vector3(4, 0, 2);
            _tile.SendMessage("OnMouseDown");
            EngineLoop.Frame();
            Assert.True(legacy.tilePopupShown);
            // After the click the popup is placed at the tile's screen point, and the legacy flag
            // marks the popup as shown.
            Assert.Equal((Vector2)_cam.GetComponent<Camera>().WorldToScreenPoint(_tile.transform.position), popup.anchoredPosition);

            // The popup's reveal button: segment (2, 1) with two rings around it (1 + 4 + 8 tiles).
            legacy._revealTile(2);
            static Transform[] Spawned() => Object.FindObjectsOfType<ObjectClickEventScript>()
                .Where(c => c.name.StartsWith("Land_Tile(Clone)")).Select(c => c.transform).ToArray();
            Assert.True(EngineLoop.RunUntil(() => Spawned().Length == 5, 100));
            Assert.All(Spawned(), t => Assert.True(Vector2.Distance(new Vector2(t.position.x, t.position.z), new Vector2(4, 2)) <= 2.01f));
            Assert.True(EngineLoop.RunUntil(() => Spawned().Length == 13, 100));
            EngineLoop.Frames(60);
            var tiles = Spawned();
            // When the reveal is done, every tile has risen to height 0 and no two tiles share a
            // position.
            Assert.All(tiles, t => Assert.Equal(0f, t.position.y));
            Assert.Equal(13, tiles.Select(t => (t.position.x, t.position.z)).Distinct().Count());
            Assert.All(tiles, t => Assert.True(Vector2.Distance(new Vector2(t.position.x / 2, t.position.z / 2), new Vector2(2, 1)) <= 2));

            // A second reveal around the same, now revealed, tile adds nothing.
            legacy._revealTile(2);
            EngineLoop.Frames(60);
            Assert.Equal(13, Spawned().Length);

            // A centre past the grid's edge raises only the ring tile on the grid.
            map.RevealSegment(new Vector2Int(101, 0), 1);
            EngineLoop.Frames(60);
            Assert.Single(Spawned(), t => t.position.x == 200);
            Assert.Equal(14, Spawned().Length);
            Assert.Empty(EngineLoop.Exceptions);
            Clear();
        }

        [Fact]
        public void ClickingAHabitatShowsItsButtonWhichOpensTheEditorWhosePartsSwitchBoxesAndSlice()
        {
            var (legacy, map) = Scene();
            // The round habitat is built on the clicked tile at (2, 0) and named after its
            // segment.
            _tile.transform.position = new Vector3(2, 0, 0);
            _tile.SendMessage("OnMouseDown");
            legacy._buildRoundHabitat();
            var hab = GameObject.Find("Round_Habitat [2;0]").GetComponent<RoundHabitatScript>();
            EngineLoop.Frame();

            // Clicking the habitat twice still gives one button, and it closes the tile popup.
            hab.transform.FindTransform("OverMesh").SendMessage("OnMouseDown");
            hab.transform.FindTransform("OverMesh").SendMessage("OnMouseDown"); // clicked again: still one button
            Assert.False(legacy.tilePopupShown);
            EngineLoop.Frame();
            Assert.Equal(1, _hud.transform.Find("Buttons_Anchor").childCount);
            var button = _hud.transform.Find("Buttons_Anchor").GetChild(0).GetComponent<GuiSubScript>();
            Assert.Contains(hab, map.roundHabitats);
            EngineLoop.Frame();
            // The habitat's button follows its screen point, and the habitat is listed in the
            // map's roundHabitats.
            Assert.Equal((Vector2)_cam.GetComponent<Camera>().WorldToScreenPoint(hab.transform.position),
                button.GetComponent<RectTransform>().anchoredPosition);

            bool Active(string path) => hab.transform.FindTransform(path).gameObject.activeSelf;
            // The button opens the editor menu, hides the outer mesh and shows the floor bound
            // box.
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(_hud.transform.Find("Habitat_Edit_Menu").gameObject.activeSelf);
            Assert.False(Active("OverMesh"));
            Assert.True(Active("FloorBB"));
            EngineLoop.Frames(12);

            // The part buttons: inner boxes (3), then the slice view.
            legacy._switchBoundBoxes(3);
            Assert.False(Active("FloorBB"));
            Assert.All(hab.transform.Find("Inner_Bound_Boxes").Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
            EngineLoop.Frames(12);
            var grid = _hud.transform.Find("Part_Selection_Grid");
            Assert.Equal(new Vector2(100, 60), ((RectTransform)grid.GetChild(3)).sizeDelta);
            Assert.Equal(new Vector2(33, 60), ((RectTransform)grid.GetChild(0)).sizeDelta);
            // The slice view hides posts 4 and 5 out of the eight, and beam 6 of the second ring.
            legacy._sliceView();
            var posts = hab.transform.Find("Vertical_Posts");
            Assert.Equal(new[] { true, true, true, true, false, false, true, true }, posts.Cast<Transform>().Select(t => t.gameObject.activeSelf));
            Assert.False(hab.transform.Find("Beams_2").GetChild(6).gameObject.activeSelf);

            // The editor's rename on a habitat that has not woken, as in edit mode, names the posts and beams.
            var asleep = new GameObject("Edit_Mode");
            asleep.SetActive(false);
            var copy = Object.Instantiate(Resources.Load<GameObject>("Habitat"), asleep.transform).GetComponent<RoundHabitatScript>();
            copy.Autorename();
            Assert.Equal(("Vert_Post_[7]", "Beam_1_[0]", "Beam_2_[3]"), (copy.transform.Find("Vertical_Posts").GetChild(7).name,
                copy.transform.Find("Beams_1").GetChild(0).name, copy.transform.Find("Beams_2").GetChild(3).name));
            Assert.Empty(EngineLoop.Exceptions);
            Clear(hab.gameObject, button.gameObject, asleep);
        }

        [Fact]
        public void TheRevealScriptStartedAgainMidRevealRaisesOneSetOfTiles()
        {
            TestGame.Boot();
            var tile = new GameObject("Reveal_Tile");
            var reveal = new GameObject("Tile_Reveal").AddComponent<TileRevealScript>();
            reveal.basicTile = tile;
            // Td is called again while the first reveal is still running, three frames in.
            reveal.Td();
            EngineLoop.Frames(3);
            reveal.Td();
            EngineLoop.Frames(60);
            var tiles = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Reveal_Tile(Clone)")).ToArray();
            // Five tiles in five distinct places: the second start did not add a second set of
            // tiles.
            Assert.Equal(5, tiles.Length);
            Assert.Equal(5, tiles.Select(t => (t.position.x, t.position.z)).Distinct().Count());
            Assert.Empty(EngineLoop.Exceptions);
            Clear(tiles.Select(t => t.gameObject).Append(tile).Append(reveal.gameObject).ToArray());
        }

        [Fact]
        public void CalculateLinkBuildsACorridorBetweenTwoHabitats()
        {
            TestGame.Boot();
            var prefab = Resources.Load<GameObject>("Habitat");
            var a = Object.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            // The second habitat is turned 180° to face the first, which makes the corridor
            // sidestep between them.
            var b = Object.Instantiate(prefab, new Vector3(10, 0, 0), Quaternion.Euler(0, 180, 0));
            var element = new GameObject("Hallway_Element");
            Child("Arc_Anchor", Child("Rotation_Anchor", element.transform));
            // Each element's end anchor sits 0.667 units ahead, and the next element hangs from
            // it.
            Child("Hallway_Anchor", Child("End_Offset", element.transform)).localPosition = new Vector3(0, 0, 0.667f);
            var arc = new GameObject("Hallway_Arc");
            var linkGo = new GameObject("Corridor");
            linkGo.SetActive(false);
            var link = linkGo.AddComponent<CorridorLinkScript>();
            link.ref1 = a.transform;
            link.ref2 = b.transform;
            link.hallwayElement = element;
            link.hallwayArc = arc;
            linkGo.SetActive(true);

            link.CalculateLink();
            EngineLoop.Frame();
            var start = a.transform.FindTransform("Hallway_Marker_1");
            var end = b.transform.FindTransform("Hallway_Marker_1");
            var els = start.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Hallway_Element")).ToArray();
            // Six elements, each suffixed with its index and parented to the previous element's
            // Hallway_Anchor. Arcs are fitted at both ends.
            Assert.Equal(6, els.Length);
            Assert.Equal(new[] { "Hallway_Element(Clone)_0", "Hallway_Element(Clone)_5" }, new[] { els[0].name, els[^1].name });
            Assert.Same(els[4].FindTransform("Hallway_Anchor"), els[5].parent);
            Assert.NotNull(els[0].FindTransform("Arc_Anchor").Find("Hallway_Arc(Clone)"));
            Assert.NotNull(els[5].Find("End_Offset/Hallway_Anchor/Hallway_Arc(Clone)"));
            // The last element's end lands within 1 unit of the second habitat's marker.
            Assert.True(Vector3.Distance(els[5].FindTransform("Hallway_Anchor").position, end.position) < 1f);
            // b faces a, so the corridor sidesteps: the first element takes the start's tilt, the last the end's.
            Assert.Equal(start.localEulerAngles.x, els[0].FindTransform("Rotation_Anchor").localEulerAngles.z, 2);
            Assert.Equal(end.localEulerAngles.x, els[5].FindTransform("Rotation_Anchor").localEulerAngles.z, 2);
            Assert.NotEqual(start.localEulerAngles.x, end.localEulerAngles.x, 2);
            Assert.Empty(EngineLoop.Exceptions);
            Clear(a, b, element, arc, linkGo);
        }
    }
}
