using System;
using Unity.Mathematics;
using Utilities.tools;

namespace Utilities
{
    /// <summary>
    /// Tells whether building spots touch. A spot is a tile key and a node offset on that tile;
    /// each tile holds 4x4 nodes with offsets -2, -1, 1, 2 on each axis.
    /// </summary>
    public static class NearTileCalc
    {
        /// <summary>
        /// True if any reference spot is one node away from target, sideways or diagonally.
        /// </summary>
        public static bool IsNeighbourTile(Pair<int2, int2> target, params Pair<int2, int2>[] refs)
        {
            var t = NodeOnGrid(target);
            foreach (var r in refs)
            {
                var d = NodeOnGrid(r) - t;
                if ((d.x != 0 || d.y != 0) && Math.Abs(d.x) <= 1 && Math.Abs(d.y) <= 1) return true;
            }
            return false;
        }

        private static int2 NodeOnGrid(Pair<int2, int2> spot) =>
            new(spot.a.x * 4 + NodeIndex(spot.b.x), spot.a.y * 4 + NodeIndex(spot.b.y));

        private static int NodeIndex(int offset) => offset < 0 ? offset + 2 : offset + 1;
    }
}
