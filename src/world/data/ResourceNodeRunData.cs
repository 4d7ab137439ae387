/*
 * Holds the runtime state of one resource node: its material type, its own and parent coordinates,
 * and a current and starting amount. Both amounts stay zero after construction and change only
 * through SetAmount.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using world.land;
using Random = UnityEngine.Random;

namespace world.data {
    [Serializable]
    public class ResourceNodeRunData
    {
        public ResMatType resType;
        public int currAmount { get; private set; }
        public int startAmt { get; private set; }
        public int2 parentCoords;
        public int2 coords;

        public ResourceNodeRunData(ResMatType resType, int2 parentCoords, int2 coords)
        {
            this.resType = resType;
            this.parentCoords = parentCoords;
            this.coords = coords;
        }

        public void SetAmount(int amt, int strtAmt)
        {
            // A negative value for either argument leaves both amounts untouched, so the pair is
            // never half-updated.
            if (amt < 0 || strtAmt < 0) return;

            startAmt = strtAmt;
            currAmount = amt;
        }
    }
}
