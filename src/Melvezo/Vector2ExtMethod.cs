/*
 * Extension methods on Unity's Vector2 that build copies with one component replaced, compare
 * vectors within a tolerance, and rotate by 90 degrees or by any angle in degrees. Every method
 * returns a new value and leaves the receiver unchanged.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public static class Vector2ExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 OverrideX(this Vector2 vec, float x)
		{
			return new Vector2(x, vec.y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 OverrideY(this Vector2 vec, float y)
		{
			return new Vector2(vec.x, y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this Vector2 lhs, Vector2 rhs)
		{
			// Uses Mathf.Approximately's built-in tolerance on each component. The overload below
			// takes an absolute epsilon instead.
			return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this Vector2 lhs, Vector2 rhs, float epsilon)
		{
			Vector2 difference = lhs - rhs;
			// This is a box test, not a distance test. Each component difference must lie within
			// [-epsilon, epsilon] inclusive, so a difference of (0.1, 0.1) passes for epsilon 0.1
			// even though its length is about 0.141.
			return -epsilon <= difference.x && difference.x <= epsilon && -epsilon <= difference.y && difference.y <= epsilon;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 Perpendicular(this Vector2 v)
		{
			// Gives the same result as RotateCW90: (1, 0) becomes (0, -1).
			return new Vector2(v.y, 0f - v.x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 RotateCCW90(this Vector2 v)
		{
			// For example, (1, 0) becomes (0, 1).
			return new Vector2(0f - v.y, v.x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 RotateCW90(this Vector2 v)
		{
			return new Vector2(v.y, 0f - v.x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector2 Rotate(this Vector2 v, float angle)
		{
			Vector2 result = default(Vector2);
			// angle is in degrees, and a positive angle turns counter-clockwise. For example, 90
			// takes (1, 0) to about (0, 1), with small float residue.
			float radians = angle * ((float)Math.PI / 180f);
			float sin = Mathf.Sin(radians);
			float cos = Mathf.Cos(radians);
			result.x = v.x * cos + v.y * (0f - sin);
			result.y = v.x * sin + v.y * cos;
			return result;
		}
	}
}
