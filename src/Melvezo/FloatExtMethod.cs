using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class FloatExtMethod
	{
		/// <summary>
		/// float 제로 나누기를 할 수 없음을 판정
		/// ex) (a / 0) = Infinity, (a / 0.0000001f) = 12345678912345f
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsBadDividingFloat(this float value)
		{
			// NaN fails every comparison, so it needs its own check.
			return float.IsNaN(value) || value.IsEpsilonRange();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsEpsilonRange(this float value)
		{
			// float.Epsilon is the smallest denormal, so only zero and ±1.4E-45 fall inside.
			return -float.Epsilon <= value && value <= float.Epsilon;
		}

		/// <summary>
		/// 두수의 차이가 주어진 오차범위 이내인지 확인한다.
		/// 구글을 뒤져서 나온 코드 쓰는 사람이 많았는데, System.Math.Pow 쓰는 대신 곱셈으로 정밀도를 보정하는 방법을 사용했다.
		/// http://floating-point-gui.de/errors/comparison/
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this float lhs, float rhs)
		{
			// The tolerance is 1e-6 of the larger magnitude, floored at 8 × Epsilon near zero;
			// 1000 vs 1000.0005 gives a 0.001 limit, so true.
			return Math.Abs(rhs - lhs) < Math.Max(0.000001f * Math.Max(Math.Abs(lhs), Math.Abs(rhs)), MathfInternal.Epsilon * 8);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Approximately(this float lhs, float rhs, float epsilon)
		{
			float error = lhs - rhs;
			// The bounds are strict, so a difference exactly equal to epsilon fails.
			return -epsilon < error && error < epsilon;
		}

		/// <summary>
		/// NaN or Infinity => false
		/// </summary>
		/// <returns>NaN or Infinity => false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsValid(this float value)
		{
			return !(float.IsNaN(value) || float.IsInfinity(value));
		}

		public struct MathfInternal
		{
			public static volatile float FloatMinNormal;
			public static volatile float FloatMinDenormal;
			public static bool IsFlushToZeroEnabled;
			public static readonly float Epsilon;

			[MethodImpl(MethodImplOptions.NoInlining)]
			static MathfInternal()
			{
				FloatMinNormal = 1.175494E-38f;
				FloatMinDenormal = float.Epsilon;
				// When denormals flush to zero, float.Epsilon reads as 0, so the smallest normal
				// is used.
				IsFlushToZeroEnabled = (FloatMinDenormal == 0.0);
				Epsilon =
					MathfInternal.IsFlushToZeroEnabled ? MathfInternal.FloatMinNormal :
					MathfInternal.FloatMinDenormal;
			}
		}
	}
}
