/*
 * Holds per-layer resource settings and converts them into weighted random entries and starting
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities.random;
using world.data;

namespace data.scriptable
{
    [Serializable]
    public class ResourceDistribution
    {
        public ResMatType resType;
        public int probability;
        public int startAmt;
    }
    
    [CreateAssetMenu(fileName = "_WorldLayer", menuName = "ScriptableObjects/Data/World/Layer", order = 0)]
    public class WorldLayerDatasheet : ScriptableObject
    {
        public ResourceDistribution[] resourcesDistribution;

        public RandProb<ResMatType>[] GetResourceProbs() =>
            resourcesDistribution.Select(rd => new RandProb<ResMatType>(rd.resType, rd.probability)).ToArray();

        /// <summary>
        /// ToDictionary throws an ArgumentException if two entries share a resType.
        /// GetResourceProbs, by contrast, keeps duplicates as separate entries.
        /// </summary>
        public Dictionary<ResMatType, int> GetResourceStartAmt() =>
            resourcesDistribution.ToDictionary(a => a.resType, a => a.startAmt);
    }
}
