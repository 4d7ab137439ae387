/*
 * One square ground tile: it keeps its grid key and blocked flag, keeps one mesh variant picked
 * from that key, and turns node coordinates, a 4×4 grid of cells inside the tile, into local or
 * world offsets. GroundRoot spawns it and calls SetData, which picks the mesh, and world positions
 * need the transform cached in Awake.
 */
using System;
using general;
using general.managers;
using Unity.Mathematics;
using UnityEngine;
using Ext = Utilities.Ext;
using Random = UnityEngine.Random;

namespace world.land
{
    [Serializable]
    public class BaseTile : MonoBehaviour
    {
        [SerializeField] private int2 coordKey;
        [SerializeField] private GameObject[] meshes;

        public bool blocked = true;

        private Transform _tf;
        private static int2[] _squareNodeCoords;

        public Transform Tf => _tf;
        public int2 CoordKey => coordKey;

        /// <summary>
        /// Built on first use and shared by every tile; entries are indexed x*4+y.
        /// </summary>
        public static int2[] NodeCoords => _squareNodeCoords ?? (_squareNodeCoords = SetCoords());

        private void Awake()
        {
            _tf = transform;
            Debug.Log($"Node Coords:\n{Ext.Print(NodeCoords, "\n")}");
        }

        private static int2[] SetCoords()
        {
            var coord = new int2[16];
            for (var x = 0; x < 4; x++)
            for (var y = 0; y < 4; y++)
            {
                // Maps 0,1,2,3 to -2,-1,1,2, so node keys skip zero and (0,0) stays free to mean
                // the whole tile.
                var xC = x - 2 >= 0 ? x - 1 : x - 2;
                var yC = y - 2 >= 0 ? y - 1 : y - 2;
                var v2 = new int2(xC, yC);
                coord[x * 4 + y] = v2;
            }

            return coord;
        }

        void ChooseMesh()
        {
            var meshQty = meshes.Length;
            if (meshQty == 0) return;

            var index = SelMeshIndex(coordKey);
            for (var i = 0; i < meshQty; i++)
            {
                if (i == index) continue;

                Destroy(meshes[i]);
            }
        }

        private static int SelMeshIndex(int2 coordKey)
        {
            // Column from x, row from y, giving 0..15; the +200 keeps % non-negative for keys down
            // to -200. Key (1,2): 203%4=3 plus (202%4)*4=8 gives 11.
            return ((4 - coordKey.x + 200) % 4) + (((coordKey.y + 200) % 4) * 4);
        }

        private static float3[] SetPhysCoords()
        {
            var coords = new float3[16];
            for (var x = 0; x < 4; x++)
            for (var y = 0; y < 4; y++)
            {
                var v2 = new float3(x * 4 - ((int)GroundRoot.TileSize / 2 - 2), 0, y * 4 - ((int)GroundRoot.TileSize / 2 - 2));
                coords[x * 4 + y] = v2;
            }

            return coords;
        }

        public static float3 GetPhysCoord(int2 v2)
        {
            const float sqSide = GroundRoot.TileSize;
            // With a 16-unit tile, x=1 gives 4-2=2, x=2 gives 6, x=-1 gives -2 and x=-2 gives -6,
            // the centers of four 4-unit cells around the tile center.
            return new float3(
                v2.x * sqSide / 4 + sqSide / 8 * (v2.x > 0 ? -1 : 1),
                0,
                v2.y * sqSide / 4 + sqSide / 8 * (v2.y > 0 ? -1 : 1)
            );
        }

        public Vector3 GetPhysSquareCoord(int2 v2)
        {
            return math.float3(_tf.position) + GetPhysCoord(v2);
        }

        public Vector3 GetWorldPosition()
        {
            return math.float3(_tf.position);
        }

        public static float3 GetWorldCoord(int2 v2)
        {
            const float sqSide = GroundRoot.TileSize;
            return new float3(
                v2.x * sqSide / 4 - (sqSide / 4) - sqSide / 8,
                0,
                v2.y * sqSide / 4 - (sqSide / 4) - sqSide / 8
            );
        }

        private void OnMouseUp()
        {
            general.GameWorldController.ShowTileMenu(this);
        }

        public void SetData(int2 tileCoord, bool isBlocked)
        {
            coordKey = tileCoord;
            blocked = isBlocked;
            // Runs after coordKey is set because the mesh index is computed from it.
            ChooseMesh();
        }
    }
}
