using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class DoubleExtMethod
	{
		#region Equal Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool EqualWithinError(this double lhs, double rhs, double error)
		{
			// 비교하고자 하는 수 a, b 그리고 오차값(오차한계치)를 지정해 해당 수치의 오차(a - b 값)가 한계치를 넘어서는지 비교.
			// lhs != rhs는 계산 오차로 참이 나오지 않기 때문에 절대값을 이용하여 검증하도록 한다.

			double err = lhs - rhs;
			// Both bounds are strict, so a difference exactly equal to error counts as unequal;
			// with error 0 this always returns false.
			return -error < err && err < error;
		}

		#endregion
	}
}
