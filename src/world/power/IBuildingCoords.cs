/*
 * Sets and returns a tile coordinate and a node coordinate as a pair.
 */
using Unity.Mathematics;
using Utilities.tools;

namespace world.power
{
    public interface IBuildingCoords
    {
        void SetCoords(int2 tileCoord, int2 nodeCoord);
        Pair<int2, int2> GetCoords();
    }
}
