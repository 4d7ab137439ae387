/*
 * Exercises the terrain drawing helpers and the small scene tool components by building height and
 * paint maps and GameObjects directly, driving them with EngineLoop frames and sent messages, and
 * checking what changed. Each test destroys what it made and advances one frame so the destruction
 * completes before the next test. Tests that depend on chance seed Random.InitState first so their
 * picks repeat on every run. Tests in the Game collection do not run in parallel with each other,
 * which matters because they share the engine loop, PlayerPrefs and the save folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using temp;
using tools.control;
using tools.test;
using UnityEngine;
using Utilities;
using Utilities.random.tree;
using Xunit;

namespace Game.Tests
{
    /// <summary>Terrain brushes and roads, snapshots, and the tool scripts placed in scenes.</summary>
    [Collection("Game")]
    public class ToolScriptTests
    {
        [Fact]
        public void BrushesAndRoadsChangeTheMapsWhereTheyPassAndLeaveTheRest()
        {
            var h = new float[64, 64];
            var p = new float[64, 64, 2];
            // Every cell starts fully on paint layer 1 with layer 0 empty, so any weight found in
            // layer 0 later came from the brush.
            for (int x = 0; x < 64; x++)
            for (int y = 0; y < 64; y++) p[x, y, 1] = 1;
            // The centre cell must reach exactly 0.5, while (14,10), four cells out inside the
            // radius of 5, must only rise partway, so the brush falls off with distance.
            TerrainDrawUtil.HeightBrush(ref h, 64, new Vector2(10, 10), 5, 0.5f, 0.5f);
            // Painting layer 0 moves weight out of layer 1: fully at the centre, partly at
            // (14,10), where the two layers must still sum to 1 to four decimal places.
            TerrainDrawUtil.PaintBrush(ref p, 64, new Vector2(10, 10), 5, 0, 0.5f);
            Assert.Equal(0.5f, h[10, 10]);
            Assert.InRange(h[14, 10], 0.01f, 0.49f);
            Assert.Equal(new[] { 1f, 0f }, new[] { p[10, 10, 0], p[10, 10, 1] });
            Assert.InRange(p[14, 10, 0], 0.01f, 0.99f);
            Assert.Equal(1f, p[14, 10, 0] + p[14, 10, 1], 4);

            h = new float[64, 64];
            // A road from x=10 to x=50 is expected to yield 40 points, one per unit of length;
            // each point's x and y index the maps directly.
            var road = TerrainDrawUtil.GetRoadLinePoints(new Vector3(10, 0.2f, 32), new Vector3(50, 0.2f, 32), 2, 1, 1);
            // Every listed road cell must be flattened to the road height 0.2 and painted with
            // layer 0, while cell (30,5), far from the line at 32, keeps height 0 and its
            // untouched layer 1.
            TerrainDrawUtil.RoadLineD(ref h, ref p, 64, new Vector3(10, 0.2f, 32), new Vector3(50, 0.2f, 32), 2, 1, 1);
            Assert.Equal(40, road.Length);
            Assert.All(road, pt => Assert.Equal(0.2f, h[(int)pt.x, (int)pt.y], 4));
            Assert.All(road, pt => Assert.Equal(1f, p[(int)pt.x, (int)pt.y, 0]));
            Assert.Equal(new[] { 0f, 0f, 1f }, new[] { h[30, 5], p[30, 5, 0], p[30, 5, 1] });
        }

        [Fact]
        public void SnapShotterAndGraphWriteTheCameraTargetAsPng()
        {
            var dir = Directory.CreateDirectory(Path.Combine(TestGame.SaveFolder, "shots")).FullName;
            var cam = new GameObject("Snap Camera", typeof(Camera)).GetComponent<Camera>();
            // The camera renders into an 8 by 4 target, and both PNG files must carry that size.
            cam.targetTexture = new RenderTexture(8, 4, 24);
            string folder = null;
            // The callback receives the folder the shot was written to; the assertion expects it
            // to be the folder passed in.
            SnapShotter.TakeSnapShot(cam, null, dir, "snap", f => folder = f);
            Graph.TakeSnapShot(cam, null, dir, "graph");
            Assert.Equal(dir, folder);
            foreach (var name in new[] { "snap", "graph" })
            {
                var png = File.ReadAllBytes(Path.Combine(dir, name + ".png"));
                // The first four bytes are joined with bytes 16 through 23, the width and height
                // fields of the PNG header, so this one comparison checks both the file type and
                // the 8 by 4 size.
                Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 0, 8, 0, 0, 0, 4 }, png[..4].Concat(png[16..24]));
            }

            // Without a target texture, no file may be written.
            cam.targetTexture = null;
            SnapShotter.TakeSnapShot(cam, null, dir, "none");
            Assert.False(File.Exists(Path.Combine(dir, "none.png")));
            Object.Destroy(cam.gameObject);
            EngineLoop.Frame();
        }

        [Fact]
        public void ClicksPickMeshesAndOffsetsAndMeshHandlerRunsItsAction()
        {
            // Seed 7 makes the mesh and offset picks repeat on every run.
            Random.InitState(7);
            var types = new GameObject("Mesh_By_Type");
            var meshes = Enumerable.Range(0, 3).Select(i => new GameObject("Mesh_" + i, typeof(MeshRenderer))).ToArray();
            foreach (var m in meshes) m.transform.SetParent(types.transform);
            types.AddComponent<MeshByType>();
            var tiles = new GameObject("Rand_Mat", typeof(MeshRenderer));
            tiles.AddComponent<RandMatOffset>();
            // One frame lets MeshByType and RandMatOffset make their first pick before the loop
            // reads the scene.
            EngineLoop.Frame();

            var shown = new HashSet<int>();
            var offsets = new HashSet<Vector2>();
            for (int i = 0; i < 8; i++)
            {
                Assert.Single(meshes, m => m.activeSelf);
                shown.Add(System.Array.FindIndex(meshes, m => m.activeSelf));
                var mat = tiles.GetComponent<Renderer>().sharedMaterial;
                offsets.Add(mat.mainTextureOffset);
                // Each offset must be a whole multiple of 0.25 on both axes.
                Assert.Equal(Vector2.zero, new Vector2(mat.mainTextureOffset.x % 0.25f, mat.mainTextureOffset.y % 0.25f));
                types.SendMessage("OnMouseUp");
                tiles.SendMessage("OnMouseUp");
            }
            // Across eight clicks, more than one mesh and more than one offset must appear, so
            // each OnMouseUp picks again instead of keeping the first choice.
            Assert.True(shown.Count > 1 && offsets.Count > 1);

            var handler = tiles.AddComponent<MeshHandler>();
            int ran = 0;
            handler.action = () => ran++;
            tiles.SendMessage("OnMouseDown");
            Assert.Equal(1, ran);
            Object.Destroy(types);
            Object.Destroy(tiles);
            EngineLoop.Frame();
        }

        [Fact]
        public void RoofAnimatorFadesAndLiftsTheRoofThenLaysItBack()
        {
            TestGame.Boot();
            var roof = new GameObject("Roof", typeof(MeshRenderer));
            roof.transform.position = new Vector3(1, 2, 3);
            roof.SetActive(false);
            var ani = roof.AddComponent<RoofAnimator>();
            var mesh = roof.GetComponent<MeshRenderer>();
            // The private _roofRender list is filled while the object is inactive, so it is
            // already in place when the component is enabled on the next line.
            Inspector.Set(ani, "_roofRender", new Renderer[] { mesh });
            roof.SetActive(true);
            float Alpha() => mesh.propertyBlock.GetColor(Shader.PropertyToID("_Color")).a;

            ani.DisableRoof();
            EngineLoop.Frames(15);
            // After 15 frames the roof is partway up toward 10 units above its start and partly
            // faded. Within 45 frames it reaches y=12 and alpha 0.
            Assert.InRange(roof.transform.position.y, 2.1f, 11.9f);
            Assert.InRange(Alpha(), 0.01f, 0.99f);
            EngineLoop.Frames(30);
            Assert.True(Vector3.Distance(new Vector3(1, 12, 3), roof.transform.position) < 1e-4f);
            Assert.Equal(0f, Alpha());
            // EnableRoof must undo both changes within 45 frames, returning to y=2 and full alpha.
            ani.EnableRoof();
            EngineLoop.Frames(45);
            Assert.True(Vector3.Distance(new Vector3(1, 2, 3), roof.transform.position) < 1e-4f);
            Assert.Equal(1f, Alpha());
            Object.Destroy(roof);
            EngineLoop.Frame();
            // Any exception raised during those frames is collected by EngineLoop and fails the
            // test here.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ARandomBranchItemEnablesTheOneBranchItSelects()
        {
            var item = new GameObject("Branches");
            item.SetActive(false);
            var branches = item.AddComponent<RandomBranchItem>();
            var mains = Enumerable.Range(0, 4).Select(i => new GameObject("Branch_" + i)).ToArray();
            // Each branch gets an empty branchedObjects array, so there are no nested items to
            // enable.
            branches.branches = mains.Select(m => new RandBranch { mainObject = m, branchedObjects = new RandomBranchItem[0] }).ToArray();
            item.SetActive(true);

            Random.InitState(3);
            // After six rerolls only one main object is active and its branch is the only one
            // marked selected, so each call clears the previous choice.
            for (int i = 0; i < 6; i++) branches.RandomizeEnable();
            var on = Assert.Single(mains, m => m.activeSelf);
            Assert.Equal(new[] { on }, branches.branches.Where(b => b.selected).Select(b => b.mainObject));
            // NonRandEnable reapplies the stored selection without drawing a new one.
            branches.NonRandEnable();
            Assert.Equal(new[] { on }, mains.Where(m => m.activeSelf));
            Object.Destroy(item);
            foreach (var m in mains) Object.Destroy(m);
            EngineLoop.Frame();
        }

        [Fact]
        public void ControlUtilityReadsTheKeyBindingsFromPlayerPrefs()
        {
            TestGame.Boot();
            // Bindings are newline-separated Name_Key pairs.
            PlayerPrefs.SetString("KeyBindingsPrimary", "Up_W\nDown_S");
            PlayerPrefs.SetString("KeyBindingsSecondary", "Up_UpArrow\nDown_DownArrow");
            var keys = new Dictionary<string, KeyCode> { ["Old"] = KeyCode.A };
            var keysSec = new Dictionary<string, KeyCode>();
            var controls = new controlUtility();
            controls.loadControls(keys, keysSec);
            // The preset "Old" entry is gone afterwards, so loadControls replaces the dictionary's
            // contents rather than merging into them.
            Assert.Equal(new Dictionary<string, KeyCode> { ["Up"] = KeyCode.W, ["Down"] = KeyCode.S }, keys);
            Assert.Equal(KeyCode.DownArrow, keysSec["Down"]);

            Input.SetKey(KeyCode.DownArrow, true);
            // A held key for the second name gives -1 and one for the first name gives +1, from
            // either binding map; with nothing held after a frame, the result is 0.
            Assert.Equal(-1f, controls.getAxis(keys, keysSec, "Up", "Down"));
            Input.SetKey(KeyCode.DownArrow, false);
            Input.SetKey(KeyCode.W, true);
            Assert.Equal(1f, controls.getAxis(keys, keysSec, "Up", "Down"));
            Input.SetKey(KeyCode.W, false);
            EngineLoop.Frame();
            Assert.Equal(0f, controls.getAxis(keys, keysSec, "Up", "Down"));
            // The bindings are removed so later tests do not read them.
            PlayerPrefs.DeleteKey("KeyBindingsPrimary");
            PlayerPrefs.DeleteKey("KeyBindingsSecondary");
        }
    }
}
