/*
 * Polar position: angle A and length L, turned Cartesian by scaling the unit vector from
 * GeometryUtilities.ang2Scal by L. Other members copy, rotate, re-base through
 * GeometryUtilities.VposToRoot, or re-express against another point.
 */
using System;
using UnityEngine;
using Utilities;

namespace common.geom
{
    [Serializable]
    public class VPos
    {
        public float L;
        public float A;

        /// <summary>
        /// Takes angle first, then length, though L is declared first.
        /// </summary>
        public VPos(float angle, float length)
        {
            L = length;
            A = angle;
        }

        /// <summary>
        /// Overwrites both fields and returns this for chaining.
        /// </summary>
        public VPos Init(float angle, float length)
        {
            L = length;
            A = angle;
            return this;
        }

        public Unity.Mathematics.float2 ToScal2 => (GeometryUtilities.ang2Scal(A) * L);

        public Unity.Mathematics.float2 ToScal2m(float modA) => (GeometryUtilities.ang2Scal(A+modA) * L);
        /// <summary>
        /// Puts the 2D y into world x and the 2D x into world z, whereas ToScal3 keeps x in x and y
        /// in z.
        /// </summary>
        public Unity.Mathematics.float3 ToScal3World()
        {
            var x = GeometryUtilities.ang2Scal(A) * L;
            return new Unity.Mathematics.float3(x.y, 0, x.x);
        }

        public Unity.Mathematics.float3 ToScal3()
        {
            var x = GeometryUtilities.ang2Scal(A) * L;
            return new Unity.Mathematics.float3(x.x, 0, x.y);
        }

        public override string ToString() => $"A: {A}, L: {L}";

        public VPos Copy() => new VPos(A, L);

        /// <summary>
        /// Builds a VPos from angle and offset and passes it as the first argument, with this
        /// second.
        /// </summary>
        public VPos RootVector(float angle, float offset, float parentRotation = 0) =>
            GeometryUtilities.VposToRoot(new VPos(angle, offset), this, parentRotation, -1);

        public VPos RootVector(VPos parent, float parentRotation = 0, int debugId = -1) =>
            GeometryUtilities.VposToRoot(parent, this, parentRotation, debugId);

        public VPos RelativeTo(VPos rrp)
        {
            var reCol = Copy();
            var vpos = GeometryUtilities.Scal2VPos(ToScal2 - rrp.ToScal2);            
            reCol.A = vpos.A;
            reCol.L = vpos.L;
            return reCol;
        }

        public VPos ModA(float rotation) => new VPos(A + rotation, L);
    }
}
