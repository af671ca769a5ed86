/*
 * Assembles 32-bit ints from four bytes, treating the lowest-indexed buffer byte as least
 * significant.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class IntEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int FromByte(byte b3, byte b2, byte b1, byte b0)
		{
			// b3 lands in the sign bit, so FromByte(0xFF,0xFF,0xFF,0xFF) returns -1.
			return (b3 << 24) | (b2 << 16) | (b1 << 8) | (b0 << 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int FromBytes(byte[] buf)
		{
			if (buf.Length != 4)
			{
				// Only exactly four bytes are accepted; longer buffers also throw.
				throw new System.Exception("buf.Length should be 4: " + buf.Length);
			}

			return ((buf[3] << 24) | (buf[2] << 16) | (buf[1] << 8) | (buf[0]));
		}

		/// <summary>
		/// bytes 는 Little Endian, int 도 Little Endian
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int FromBytes(byte[] buf, int offset)
		{
			// For example, offset 2 needs a length of at least 6.
			if (buf.Length < offset + 4)
			{
				throw new System.Exception("buf.Length is not enough 4: " + buf.Length + " / " + offset);
			}

			return ((buf[offset + 3] << 24) | (buf[offset + 2] << 16) | (buf[offset + 1] << 8) | (buf[offset + 0]));
		}
	}
}
