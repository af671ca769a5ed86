/*
 * Shares one empty object array; a zero-length array cannot be modified.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class MethodInfoEx
	{
		#region NO_PARAMS
		public static readonly object[] NO_PARAMS = new object[0];
		#endregion

	}
}
