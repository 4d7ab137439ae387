/*
 * Serializable ground-layer data made of a field size, an array of per-tile records and the
 * resource-node states, converted to and from JSON with Unity's JsonUtility. Each tile record
 * tracks a level, a blocked flag and a list of blocked node coordinates inside the tile. Level()
 * marks any tile whose level is above zero as blocked and never clears the flag.
 */
using System;
using Utilities;
using Unity.Mathematics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Color = System.Drawing.Color;
using Utilities.tools;
using world.data;

namespace world.land.data
{
    [Serializable] 
    public struct BaseTileData
    {
        /// <summary>
        /// Filled with the 16 cells of a 4x4 grid by SetCoords; it is private with no
        /// SerializeField, so JsonUtility does not write it.
        /// </summary>
        private int2[] _squareNodeCoords;
        
        public int2 coord;
        public bool blocked;
        public int level;
        public System.Collections.Generic.List<int2> blockedCoords;
        
        public BaseTileData(int2 coord)
        {
            _squareNodeCoords = SetCoords();
            this.coord = coord;
            
            // A fresh tile starts at level 1 but unblocked, because only Level() derives the
            // blocked flag from the level.
            level = 1;
            
            blockedCoords = new System.Collections.Generic.List<int2>();
            
            blocked = false;
        }

        public BaseTileData(BaseTileData btd)
        {
            _squareNodeCoords = SetCoords();
            coord = btd.coord;
            
            level = btd.level;
            
            // The copy shares the same list instance as btd, so blocking a node through either one
            // shows on both.
            blockedCoords = btd.blockedCoords;
            
            blocked = btd.blocked;
        }

        public BaseTileData Level(int lvl)
        {
            level = lvl;
            // Once blocked is true it stays true: Level(0) on a blocked tile keeps it blocked,
            // while Level(2) blocks any tile.
            blocked = level > 0 || blocked;
            // Returns a copy of the changed struct, so calls can chain on a new value such as new
            // BaseTileData(c).Level(3).
            return this;
        }

        private static int2[] SetCoords()
        {
            var output = new int2[16];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    var int2 = new int2(i, j);
                    // Row-major layout: i*4+j puts coordinate (1,2) at slot 6.
                    output[i * 4 + j] = int2;
                }
            }

            return output;
        }

        public void BlockCoord(int2 nodeCoord, bool b = true)
        {
            if (b)
                blockedCoords.TryAdd(nodeCoord);
            else
                blockedCoords.TryRemove(nodeCoord);
        }

        public bool NodeBlocked(int2 nodeCoord) => blockedCoords.Contains(nodeCoord);
    }

    [Serializable]
    public struct GroundLayerData : IWrap
    {
        public int2 fieldSize;
        public BaseTileData[] tiles;
        public ResourceNodeRunData[] resNodeData;

        public GroundLayerData(int2 fieldSize, BaseTileData[] tiles, ResourceNodeRunData[] resNodeData)
        {
            this.fieldSize = fieldSize;
            this.tiles = tiles;
            this.resNodeData = resNodeData;
        }

        public string ToJson() => JsonUtility.ToJson(this);

        /// <summary>
        /// Returns a newly parsed struct boxed as object and leaves this instance unchanged.
        /// </summary>
        public object FromJson(string config) => JsonUtility.FromJson<GroundLayerData>(config);
    }
}
