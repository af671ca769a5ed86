using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa {
	public static class Vector3Ex {
		/// <summary>
		/// 각 성분끼리 연산시켜줍니다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 BinOpPerElement(Vector3 lhs, Vector3 rhs, Func<float, float, float> op) {
			// op is applied to x, then y, then z.
			return new Vector3(op(lhs.x, rhs.x), op(lhs.y, rhs.y), op(lhs.z, rhs.z));
		}

		/// <summary>
		/// A random point between lhs and rhs: with rdm each component is drawn on its own (any
		/// point of the box the two span), without it one draw places the point on the segment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 Lerp(Vector3 lhs, Vector3 rhs, bool rdm = true) {
			if (!rdm)
				return Vector3.Lerp(lhs, rhs, UnityEngine.Random.value);
			return BinOpPerElement(lhs, rhs, (a, b) => Mathf.Lerp(a, b, UnityEngine.Random.value));
		}
	}
}
