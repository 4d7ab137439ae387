/*
 * A circle collider in polar form: the inherited angle A and length L place its center, and R is
 * its radius. Overlap tests compare squared Cartesian distances, and the other members copy,
 * rotate, re-express or map it to a root frame.
 */
using System;
using core.x.prop;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;

namespace common.geom
{
    [Serializable]
    public class BCollider : VPos
    {
        /// <summary>
        /// Radius, added to the other collider's radius in overlap tests.
        /// </summary>
        public float R;
        public string Id;
        
        private Vector2? _position;

        public BCollider(float angle, float offset, float radius) : base(angle, offset) =>
            R = radius;

        public BCollider(float radius) : base(0, 0) =>
            R = radius;

        public string Json => JsonUtility.ToJson(this);

        public object MaxDist => L + R;

        /// <summary> Position of canter of this Collider</summary>
        public Vector2 Position(float angle = 0) =>
            GeometryUtilities.ang2Scal(A + angle) * L;


        /// <summary>
        /// Rotates a copy of this collider by angleOffset, then collides only when the squared
        /// center distance is below (R + target.R - 0.01) squared. For example, radii 1 and 1 give
        /// 1.99² = 3.9601, so centers 1.995 apart (3.980 squared) do not collide. A non-empty
        /// debugId logs the result.
        /// </summary>
        public bool CollidesWith(BCollider target, string debugId = "", float offset = 0,
            float angleOffset = 0)
        {
            var targetPos = Copy(angleOffset);
            Unity.Mathematics.float2 p1 = targetPos.ToScal2;
            Unity.Mathematics.float2 p2 = target.ToScal2;
            Unity.Mathematics.float2 diffPoints = p1 - p2; //точки слишком близко?
            float distance = Unity.Mathematics.math.lengthsq(diffPoints);

            float tempT = R + target.R - 0.01f;
            float radDist = tempT * tempT;
            bool collides = distance < radDist;

            if (!string.IsNullOrEmpty(debugId))
            {
                var comesTrue = CreatorUtility.TextUtilities.ColText("collides", Color.green);
                var comesFalse = CreatorUtility.TextUtilities.ColText("not collides", Color.red);
                Debug.Log($"[{debugId}] This collider: [{ToScal2}:{R}], {(collides ? comesTrue : comesFalse)} with " +
                          $"[{target.ToScal2}:{target.R}]\n" +
                          $"pos1: {p1}, p2 {p2}, diff: {diffPoints}, distance: {distance}, radDist squared: {radDist}");
            }

            return collides;
        }

        /// <summary>
        /// Both overloads pass the given position and this collider to
        /// GeometryUtilities.ColliderToRoot with debug id -1, then set Id on the result.
        /// </summary>
        public BCollider RootCollider(float angle, float offset, float parentRotation = 0,
            string id = "")
        {
            BCollider resCollider = GeometryUtilities.ColliderToRoot(new VPos(angle, offset), this, parentRotation, -1);
            resCollider.Id = id;
            return resCollider;
        }

        public BCollider RootCollider(VPos vPos, float parentRotation = 0,
            string id = "")
        {
            BCollider resCollider = GeometryUtilities.ColliderToRoot(vPos, this, parentRotation, -1);
            resCollider.Id = id;
            return resCollider;
        }
        

        public override string ToString()
        {
            return $"[A:{A}, L:{L}, R:{R}]";
        }

        /// <summary>
        /// Id is not carried over, since only angle, length and radius reach the constructor.
        /// </summary>
        public BCollider Copy(float addAngle = 0) => new BCollider(A + addAngle, L, R);

        /// <summary>
        /// Subtracts rrp's Cartesian position and converts back to polar; R is kept and Id is
        /// dropped.
        /// </summary>
        public BCollider RelativeTo(VPos rrp)
        {
            var reCol = Copy();
            var vpos = GeometryUtilities.Scal2VPos(ToScal2 - rrp.ToScal2);            
            reCol.A = vpos.A;
            reCol.L = vpos.L;
            return reCol;
        }

        /// <summary>
        /// Unlike VPos.ModA, which returns a new VPos, this changes A in place; it hides rather
        /// than overrides, so a call through a VPos reference runs the copying base version.
        /// </summary>
        public BCollider ModA(float rotation)
        {
            A += rotation;
            return this;
        }
    }
}
