/*
 * Adds a 2D cross product, the z component of the 3D cross, computed in double and then narrowed
 * to float; for example, (1,0) crossed with (0,1) gives 1.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa {
	public static class Vector2Ex {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float Cross(this Vector2 lhs, Vector2 rhs) {
			return (float)(((double) lhs.x * (double) rhs.y - (double) lhs.y * (double) rhs.x));
		}
	}
}
