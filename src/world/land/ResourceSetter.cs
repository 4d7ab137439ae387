using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Unity.Mathematics;
using System.Linq;
using data.scriptable;
using Utilities.random;
using world.data;
using world.land.data;

namespace world.land
{

    public class ResourceSetter : ResourceSetterBase
    {
        /// <summary>
        /// Places nodes along five spiral arms from the centre, after first seeding one node per
        /// distributed resource type near the centre.
        /// </summary>
        protected override void SetResourcesPlacement(Dictionary<int2, BaseTileData> baseTiles, out List<ResourceNodeRunData> rData,
            int2 fieldSize, WorldLayerDatasheet worldLayer)
        {
            //probability of resources set up
            var rTypesProb = worldLayer.GetResourceProbs();

            //random offset for the spiral
            var randomOffsetSpiral = UnityEngine.Random.Range(0, 180);

            rData = new List<ResourceNodeRunData>();
            
            // Start materials go in first, so the ring of tiles with |x| and |y| below 2 gets one
            // node of each distributed type before the spirals add random ones.
            SetStartMaterials(rData, baseTiles, worldLayer);

            //set up for 5 arms (so spirals for resources)
            var armCount = 5;
            // The arm stops once its radius passes the smaller field side, so on a 40x30 field
            // every arm stops past radius 30.
            var maxSize = Mathf.Min(fieldSize.x, fieldSize.y);


            var fixedTiles = new List<BaseTileData>();
            
            for (var i = 0; i < armCount; i++)
            {
                //do for each arm (while is fine because it makes growing spiral with gaps between "arms" growing till the edge of the map )

                //starting position of the spiral (start near the center of the map)
                var pos = new common.geom.VPos(randomOffsetSpiral + (360f / armCount * i), 1.5f);
                var v2 = pos.ToScal2;

                while (pos.L <= maxSize) 
                {
                    // pos.ToScal2 create the spiral because parameters of the polar coords are being change over time 
                    
                    var float2 = pos.ToScal2;
                    
                    var toInt2 = new int2(Mathf.RoundToInt(float2.x), Mathf.RoundToInt(float2.y));
                    

                    // One coordinate must exceed 1, which skips only the centre block.
                    if (Mathf.Abs(toInt2.x) > 1 || Mathf.Abs(toInt2.y) > 1)
                    {
                        //if the given position is outside the center of the map

                        if (baseTiles.TryGetValue(toInt2, out var bt))
                        {
                            // A tile is filled only once, even when two arms pass over it.
                            if (!bt.blocked && !fixedTiles.Contains(bt))
                            {
                                //if the tile exists an is not blocked

                                //count
                                var fixedResourceCount = Mathf.FloorToInt(Random.Range(1f, Mathf.Lerp(0.5f, 6, pos.L / maxSize)));

                                // Outer tiles get more nodes: the upper bound grows from 0.5 to 6
                                // with radius, so a tile at half radius draws
                                // floor(Random.Range(1, 3.25)), which is 1 to 3 nodes.
                                foreach (var nodeCoord in BaseTile.NodeCoords.GetRandomElements(fixedResourceCount).ToArray())
                                {
                                    //gets a random resource from the setter's probabilities
                                    var randomResource = rTypesProb.GetProb();

                                    rData.Add(new ResourceNodeRunData(
                                        randomResource,
                                        bt.coord,
                                        nodeCoord));
                                }

                                //adds the tile to not do it twice
                                fixedTiles.Add(bt);
                            }
                        }
                    }

                    //position of the spiral changes
                    pos.A += UnityEngine.Random.Range(15, 30) / 2f;
                    // Each step turns 7.5 to 15 degrees and moves out 0.25 to 0.75, so the gaps
                    // between arm turns grow with radius.
                    pos.L += UnityEngine.Random.Range(0.25f, 0.75f);
                }
            }
        }

        /// <summary>
        /// Takes one random tile from the 3x3 block around the centre, excluding the centre itself,
        /// for each resource type, so at most eight types can be placed.
        /// </summary>
        private void SetStartMaterials(List<ResourceNodeRunData> resourceNodeDatas,
            Dictionary<int2, BaseTileData> tileDb, WorldLayerDatasheet layerDatasheet)
        {
            var resTypes = layerDatasheet.resourcesDistribution.Select(v => v.resType).ToArray();

            var randomPositions = tileDb.Keys
                .Where(v => !v.Equals(int2.zero) && Mathf.Abs(v.x) < 2 && Mathf.Abs(v.y) < 2)
                .GetRandomElements(resTypes.Length).ToArray();


            for (var i = 0; i < resTypes.Length; i++)
            {
                resourceNodeDatas.Add(new ResourceNodeRunData(resTypes[i], randomPositions[i],
                    BaseTile.NodeCoords.GetRandomElement()));
            }
        }

        /// <summary>
        /// Splits each type's starting amount among its nodes, weighted by squared distance from
        /// the origin, so farther nodes get larger shares.
        /// </summary>
        protected override void DistributeResources(
            ref List<ResourceNodeRunData> resNodeDatas, WorldLayerDatasheet layerDataSheet)
        {
            //for each resource type start set up
            foreach (var rt in layerDataSheet.resourcesDistribution.Select(v => v.resType))
            {
                //gets all the starting resource nodes data
                var dat = resNodeDatas.Where(rd => rd.resType == rt).ToArray().ToDictionary(rd1 => rd1,
                    rd2 => math.lengthsq(GroundRoot.PhysTileCoords(rd2.parentCoords) + BaseTile.GetPhysCoord(rd2.coords)))
                    .OrderBy(v => v.Value)
                    .ToDictionary(v1 => v1.Key, v2 => v2.Value);

                // dat is sorted by squared distance, so First is the closest node and Last is the
                // farthest.
                var ptMin = dat.First().Value;
                var ptMax = dat.Last().Value;

                //dictionary for the angle factor of the resources
                var angleFactors = new Dictionary<ResourceNodeRunData, float>();

                //setting up the angles of the resource fields
                foreach (var d in dat)
                {
                    var angleFactor = 1.5f +
                                      Mathf.Sin(Mathf.Deg2Rad * Mathf.Lerp(0, 135,
                                          (d.Value / (ptMax - ptMin)))) * 5;

                    // Weights run from 1.5 near the centre up to 6.5 where the sine peaks, then
                    // fall back toward about 5 at the lerp end of 135 degrees.
                    angleFactors[d.Key] = angleFactor;
                }

                var sum = angleFactors.Values.Sum();

                foreach (var f in angleFactors)
                {
                    // Rounding up means the node totals can be slightly more than the sheet's
                    // start amount for this type.
                    var toSet = Mathf.CeilToInt(
                        (f.Value / sum) * layerDataSheet.GetResourceStartAmt()[rt]);

                    f.Key.SetAmount(toSet, toSet);
                }

                //doubles the resources of the closest node if it has less than 75, and again if it has less than 40

                var first = dat.Keys.First(); //takes the first resnode

                // The closest node is boosted: 30 becomes 60 here, and 35 becomes 70 and is not
                // doubled again, while 15 becomes 30 and then 60 in the second check.
                if (first.startAmt < 75)
                {
                    var addAmt = 2 * first.startAmt;

                    first.SetAmount(addAmt, addAmt);
                }

                if (first.startAmt < 40)
                {
                    var addAmt = 2 * first.startAmt;

                    first.SetAmount(addAmt, addAmt);
                }

                var lts = angleFactors.Sum(v => v.Key.currAmount);
            }
        }
    }
}
