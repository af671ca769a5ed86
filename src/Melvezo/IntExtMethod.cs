using System.Numerics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class IntExtMethod
	{
		/// <summary>
		/// Number of zero bits above the highest set bit; 32 for 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CountLeadingZeroes(this int value)
		{
			return BitOperations.LeadingZeroCount((uint)value);
		}

		/// <summary>
		/// The next index of a ring of count slots: 0, 1, ..., count - 1, then 0 again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int RotateInc(this int value, int count)
		{
			return (value + 1) % count;
		}
	}
}
