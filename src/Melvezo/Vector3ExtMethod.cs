/*
 * Extension methods on Unity's Vector3 for tolerance comparisons, validity checks, copies with one
 * component replaced, and planar geometry on the XZ plane. The XZ helpers treat x and z as a 2D
 * vector, ignore y, and return y as 0. The "Near" helpers use the sign of the XZ cross product to
 * choose which side to turn toward.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public static class Vector3ExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this Vector3 lhs, Vector3 rhs)
		{
			return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y) && Mathf.Approximately(lhs.z, rhs.z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this Vector3 lhs, Vector3 rhs, float epsilon)
		{
			// Unlike the Vector2 overload, this is a Euclidean distance test with a strict
			// less-than, done on squared values so no square root is needed.
			return Vector3.SqrMagnitude(lhs - rhs) < epsilon * epsilon;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsValid(this Vector3 vec)
		{
			return vec.x.IsValid() && vec.y.IsValid() && vec.z.IsValid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 OverrideX(this Vector3 vec, float x)
		{
			return new Vector3(x, vec.y, vec.z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 OverrideY(this Vector3 vec, float y)
		{
			return new Vector3(vec.x, y, vec.z);
		}

		/// <summary>
		/// The same vector with y replaced, like OverrideY.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 SetY(this Vector3 vec, float y)
		{
			return new Vector3(vec.x, y, vec.z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 OverrideZ(this Vector3 vec, float z)
		{
			return new Vector3(vec.x, vec.y, z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsInRange(this Vector3 v1, Vector3 v2, float epsilon)
		{
			// Performs the same test as the epsilon overload of Approximately.
			return Vector3.SqrMagnitude(v1 - v2) < epsilon * epsilon;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float XZVectorDot(this Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.z * b.z;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float XZVectorCross(this Vector3 a, Vector3 b)
		{
			// The sign tells which side of a the vector b lies on. For example, a = (1,0,0) and b
			// = (0,0,1) give 1.
			return a.x * b.z - a.z * b.x;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 XZVectorRotateLeft(this Vector3 v)
		{
			// For example, (1,0,0) becomes (0,0,1), while XZVectorRotateRight gives (0,0,-1).
			return new Vector3(0f - v.z, 0f, v.x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 XZVectorRotateRight(this Vector3 v)
		{
			return new Vector3(v.z, 0f, 0f - v.x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 XZVectorRotate(this Vector3 v, float angle)
		{
			// angle is in radians, unlike Vector2 Rotate, which takes degrees.
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			return new Vector3(v.x * cos - v.z * sin, 0f, v.x * sin + v.z * cos);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 XZVectorTangentNear(this Vector3 a, Vector3 b)
		{
			// A non-negative cross turns left, so a parallel or zero b also turns left. A negative
			// or NaN cross turns right. For example, a = (1,0,0) and b = (0,0,1) give cross 1 and
			// the result (0,0,1), on b's side.
			return (!(a.XZVectorCross(b) >= 0f)) ? a.XZVectorRotateRight() : a.XZVectorRotateLeft();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 XZVectorRotateNear(this Vector3 a, float angle, Vector3 b)
		{
			// Uses +angle when the cross product is non-negative and -angle otherwise, so the turn
			// heads toward b's side.
			return a.XZVectorRotate((!(a.XZVectorCross(b) >= 0f)) ? (0f - angle) : angle);
		}
	}
}
