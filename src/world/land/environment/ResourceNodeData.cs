/*
 * Serializable record holding a material type plus current and starting amounts in private
 * serialized fields.
 */
using System;
using UnityEngine;
using world.data;

namespace world.land.environment
{
    [Serializable]
    public struct ResourceNodeData
    {
        [SerializeField] private ResMatType resType;
        [SerializeField] private int currentAmt;
        [SerializeField] private int startAmt;
    }
}
