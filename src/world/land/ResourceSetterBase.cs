/*
 * Runs resource generation for a field in two ordered steps. A subclass first places resource
 * nodes on the tiles, then distributes amounts among those same nodes, and the resulting list is
 * handed back through rData.
 */
using System.Collections.Generic;
using data.scriptable;
using Unity.Mathematics;
using world.data;
using world.land.data;

namespace world.land
{
    public abstract class ResourceSetterBase : IResourceSetter
    {
        public void SetResourcesOnField(Dictionary<int2, BaseTileData> baseTiles,
            out List<ResourceNodeRunData> rData, int2 fieldSize, WorldLayerDatasheet worldLayer)
        {
            //set up places of the resources
            SetResourcesPlacement(baseTiles, out var resNodeDatas, fieldSize, worldLayer);

            // This call must come after placement, because the distribution step works on the list
            // that placement filled and may replace it through ref.
            DistributeResources(ref resNodeDatas, worldLayer);

            rData = resNodeDatas;
        }

        protected abstract void DistributeResources(ref List<ResourceNodeRunData> resNodeDatas,
            WorldLayerDatasheet layerDataSheet);

        protected abstract void SetResourcesPlacement(Dictionary<int2, BaseTileData> baseTiles,
            out List<ResourceNodeRunData> rData, int2 fieldSize, WorldLayerDatasheet worldLayer);
    }
}
