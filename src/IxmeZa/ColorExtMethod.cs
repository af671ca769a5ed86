/*
 * Extension methods on Unity Color that compare two colors channel by channel within a tolerance,
 * invert RGB while setting alpha explicitly, and pack a color into one 32-bit integer in ARGB or
 * RGBA byte order by way of Color32.
 */
using System;
using System.Runtime.CompilerServices;
using Melvezo;
using Sirenix.Utilities;
using UnityEngine;

namespace IxmeZa {
	public static class ColorExtMethod {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this Color lhs, Color rhs) {
			// The tolerance of 1/256 is slightly under one 8-bit channel step (1/255).
			float epsilon = 1.0f / 256f; // 정밀도
			return lhs.r.Approximately(rhs.r, epsilon) && lhs.g.Approximately(rhs.g, epsilon) &&
			       lhs.b.Approximately(rhs.b, epsilon) && lhs.a.Approximately(rhs.a, epsilon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Color InverseColor(this Color src, float alpha) {
			return new Color(1 - src.r, 1 - src.g, 1 - src.b, alpha);
		}

		/// <summary>
		/// Unity의 Color값을 Color32로 바꾸어서 넘겨줍니다. (얕은 복사)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Int32 ToARGB(this Color color) {
			Color32 c32 = color;
			// Alpha fills the top byte, so an opaque color packs to a negative Int32; opaque red
			// (255,0,0,255) gives 0xFFFF0000.
			return ((int)c32.a) << 24 | ((int)c32.r) << 16 | ((int)c32.g) << 8 | ((int)c32.b);
		}

		/// <summary>
		/// Unity의 Color값을 Color32로 바꾸어서 넘겨줍니다. (얕은 복사)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Int32 ToRGBA(this Color color) {
			Color32 c32 = color;
			// Red fills the top byte here, so any color whose red byte is 128 or more gives a
			// negative result.
			return ((int)c32.r) << 24 | ((int)c32.g) << 16 | ((int)c32.b) << 8 | ((int)c32.a);
		}
	}
}
