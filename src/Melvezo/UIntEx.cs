/*
 * Builds unsigned ints from four bytes or from hexadecimal text.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class UIntEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint FromByte(byte b3, byte b2, byte b1, byte b0)
		{
			// The cast keeps the bits, so four 0xFF bytes give 4294967295.
			return (uint)((b3 << 24) | (b2 << 16) | (b1 << 8) | (b0 << 0));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint FromHexString(string hexString)
		{
			return Convert.ToUInt32(hexString, 16);
		}
	}
}
