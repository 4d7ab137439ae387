using UnityEngine;
using common.geom;
using System;
using Unity.Mathematics;

namespace Utilities
{
	/// <summary>
	/// Polar helpers where A is an angle in degrees counterclockwise from +x, L the distance from
	/// the centre, and R a collider radius.
	/// </summary>
	public static class GeometryUtilities
	{
		/// <summary>
		/// Move circle collider to be tangential or semi-penetrating with another one.
		/// Assume that first collider static one and first checked in a system.
		/// </summary>
		/// <param name="staticCldr">Static collider, first may be inside radius of another one.</param>
		/// <param name="dynamicCldr">Collider which is in the way.</param>
		/// <returns>Range difference the dynamic collider has to be moved by.</returns>
		public static float MoveCircle(BCollider staticCldr, BCollider dynamicCldr, float dynamicAngle = 0f, string debugId = "")
		{
			// The gap is folded into 0..180 below, so 350 and 10 give 20; the two angles are
			// expected to lie within one turn of each other.
			var deltaAngle = Mathf.Abs(staticCldr.A - (dynamicCldr.A + dynamicAngle));

			//normalize delta angle
			if (deltaAngle > 180f)
				deltaAngle = 360f - deltaAngle;

			// Converted only after the fold, which works in degrees.
			deltaAngle *= Mathf.Deg2Rad;

			// These Cartesian points only feed the debug log.
			var staticCoord = ang2Scal(staticCldr.A) * staticCldr.L;
			var dynamicCoord = ang2Scal(dynamicCldr.A + dynamicAngle) * dynamicCldr.L;
			// Measured along the dynamic ray, the static centre projects to L·cos(gap) and sits
			// L·sin(gap) off the ray. If that offset exceeds the sum of radii, the ratio passed to
			// Asin is above 1 and the result is NaN.
			var targetRange = staticCldr.R + dynamicCldr.R;

			// range for 90' angle between staticCoord and dynamicCoord, where x = 0
			var dynRange90 = staticCldr.L * Mathf.Cos(deltaAngle);

			//angle between target range(aka hyp) and range for 90' colliders (aka left) 
			var newAngle = Mathf.Asin(staticCldr.L * Mathf.Sin(deltaAngle) / targetRange);

			//Calculate equivalent of left leg, aka range diff between target and new collider position
			var deltaX = Mathf.Abs(targetRange * Mathf.Cos(newAngle) - (dynamicCldr.L - dynRange90));

			if (!string.IsNullOrEmpty(debugId))
				Debug.Log($"[{debugId}] Traget range: {targetRange}, current range: {Vector2.Distance(staticCoord, dynamicCoord)}, delta angle:{deltaAngle * Mathf.Rad2Deg}, result dX:{deltaX}");

			// Never negative, so callers move the collider outward. Example: static L=2, R=1.5;
			// dynamic 90 degrees away, L=1, R=1. The target is 2.5 and asin(0.8) has cos 0.6, so
			// deltaX = |1.5 - 1| = 0.5, and L=1.5 leaves the centres 2.5 apart.
			return deltaX;
		}
		/// <summary>
		/// Move circle collider to be tangential or semi-penetrating with another one.
		/// Assume that first collider static one and first checked in a system.
		/// </summary>
		/// <param name="staticCldr">Static collider, first may be inside radius of another one.</param>
		/// <param name="dynamicCldr">
		/// Collider which is in the way. 
		/// Out: new range in polar coordinates.
		/// </param>
		public static void MoveCircle(BCollider staticCldr, ref BCollider dynamicCldr)
		{
			var deltaAngle = Mathf.Abs(staticCldr.A - dynamicCldr.A);

			//normalize delta angle
			if (deltaAngle > 180f)
				deltaAngle = 360f - deltaAngle;

			deltaAngle *= Mathf.Deg2Rad;

			var staticCoord = ang2Scal(staticCldr.A) * staticCldr.L;
			var dynamicCoord = ang2Scal(dynamicCldr.A) * dynamicCldr.L;
			var targetRange = staticCldr.R + dynamicCldr.R;

			Debug.Log($"Trager range: {targetRange}, current range: {Vector2.Distance(staticCoord, dynamicCoord)}, delta angle:{deltaAngle * Mathf.Rad2Deg}");

			// range for 90' angle between staticCoord and dynamicCoord, where x = 0
			var dynRange90 = staticCldr.L * Mathf.Cos(deltaAngle);

			//angle between target range(aka hyp) and range for 90' colliders (aka left) 
			var newAngle = Mathf.Asin(staticCldr.L * Mathf.Sin(deltaAngle) / targetRange);

			//Calculate equivalent of left leg, aka range diff between target and new collider position
			var deltaX = Mathf.Abs(targetRange * Mathf.Cos(newAngle) - (dynamicCldr.L - dynRange90));

			dynamicCldr.L += deltaX;
		}
		/// <summary>
		/// Vector is "2d"
		/// </summary>
		public static Vector2 Scal2Vect(Vector2 coords)
		{
			// The signed angle from coords to +x is negated to get counterclockwise degrees in
			// 0..360, so (0,1) gives 90 and (0,-1) gives 270. x holds the angle and y the length.
			var angle = Vector2.SignedAngle(coords, Vector2.right);
			return new Vector2(angle > 0 ? 360 - angle : angle * -1, coords.magnitude);
		}

		public static VPos Scal2VPos(Vector2 coords)
		{
			var angle = Vector2.SignedAngle(coords, Vector2.right);
			return new VPos(angle > 0f ? (360f - angle) : angle * -1f, coords.magnitude);
		}
		/// <summary>
		/// Just to compare for debug
		/// </summary>
		public static VPos Scal2VPos(Vector3 coords)
		{
			// Works in the x-z plane, with z as the 0-degree axis and x as 90; y is dropped.
			var coord2 = new Vector2(coords.z, coords.x);
			var angle = Vector2.SignedAngle(coord2, Vector2.right);
			return new VPos(angle > 0 ? 360 - angle : angle * -1, coord2.magnitude);
		}
		/// <summary>
		/// Brings child from a "local space" to root's space by combining adding parent's "Vector" to child's.
		/// </summary>
		/// <param name="parentVector"></param>
		/// <param name="child"></param>
		/// <param name="parentRotation">If parent container rotated to set pos of child.</param>
		/// <returns>Posision of child in the root coord system</returns>
		public static BCollider ColliderToRoot(VPos parentVector, BCollider child, float parentRotation = 0f, int debugId = -1)
		{
			// The child's angle is offset by the parent's rotation, both are summed as Cartesian
			// vectors and turned back to polar, and the child's radius is kept.
			var modChild = child.Copy(0f);
			modChild.A += parentRotation;

			var res = Scal2VPos(ang2Scal(parentVector.A) * parentVector.L + ang2Scal(modChild.A) * modChild.L);
			if (debugId >= 0)
				Debug.Log($"[{debugId}]Collider to root: parentVector:{JsonUtility.ToJson(parentVector)}, \n" +
				$"modChild: {modChild}, child: {child}, rotation: {parentRotation} \n" +
				$" result: {res}");

			return new BCollider(res.A, res.L, child.R);
		}

		public static VPos VposToRoot(VPos parentVector, VPos child, float parentRotation = 0f, int debugId = -1)
		{
			var modChild = child.Copy();
			modChild.A += parentRotation;

			var res = Scal2VPos(ang2Scal(parentVector.A) * parentVector.L + ang2Scal(modChild.A) * modChild.L);
			if (debugId >= 0)
				Debug.Log($"[{debugId}]Collider to root: parentVector:{JsonUtility.ToJson(parentVector)}, \n" +
				$"modChild: {modChild}, child: {child}, rotation: {parentRotation} \n" +
				$" result: {res}");

			return new VPos(res.A, res.L);
		}
		/// <summary>
		/// Unit direction vector for an angle in degrees.
		/// </summary>
		public static Vector2 ang2Scal(float angle)
		{
			return new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));
		}
		/// <summary>
		/// Cartesian position of a polar position.
		/// </summary>
		public static Vector2 VposToCoord(VPos vpos)
		{
			return ang2Scal(vpos.A) * vpos.L;
		}
		/// <param name="a">second side</param>
		/// <param name="b">first side</param>
		/// <returns>degree</returns>
		public static float TriangleAngle(float a, float b, float c, string log = "", bool positive = true)
		{
			// Law of cosines: this is the angle opposite c between sides a and b, so 3, 4, 5 gives
			// 90. Sides that cannot form a triangle, or a zero a or b, give NaN.
			var deltaAngle =
				Mathf.Acos(((a * a) + (b * b) - (c * c)) /
				(2 * a * b)) * Mathf.Rad2Deg * (positive ? 1 : -1);
			Debug.Log($"MoveCollidersAngle: Triangle angle {log}: {deltaAngle}, A={a}, B={c}, C={b}");
			return deltaAngle;
		}

		public static float TriangleAngleDelta(float staticAngle, float dynamicAngle)
		{
			var a = new VPos(staticAngle, 1f).ToScal2;
			var b = new VPos(dynamicAngle, 1f).ToScal2;

			// Signed and in -180..180, unlike the folded gap in MoveCircle.
			float deltaAngleA = Vector2.SignedAngle(a, b);

			Debug.Log($"[{Ext.Col(nameof(TriangleAngleDelta), ClrUtil.Method)}] static Angle: {staticAngle}, dynamicAngle: {dynamicAngle}, result delta: {deltaAngleA}");

			return deltaAngleA;
		}
	}
}
