/*
 * Contract that places resources on a field of base tiles keyed by int2 coordinates and outputs a
 * list of node run data.
 */
using System.Collections.Generic;
using global::data.scriptable;
using Unity.Mathematics;
using world.data;
using world.land.data;

namespace world.land
{
    public interface IResourceSetter
    {
        void SetResourcesOnField(Dictionary<int2, BaseTileData> baseTiles,
            out List<ResourceNodeRunData> rData, int2 fieldSize,
            WorldLayerDatasheet worldLayer);
    }
}
