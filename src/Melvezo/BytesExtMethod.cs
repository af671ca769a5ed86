/*
 * Reads little-endian ints out of byte arrays and renders bytes as uppercase hex text.
 */
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class BytesExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int ReadInt(this byte[] bytes, int pos)
		{
			// The byte at pos is least significant, so {0x01,0,0,0} reads as 1; pos+3 must lie
			// inside the array.
			return IntEx.FromByte(bytes[pos + 3], bytes[pos + 2], bytes[pos + 1], bytes[pos + 0]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToHexString(this byte[] bytes)
		{
			StringBuilder buffer = new StringBuilder();
			for (int index = 0; index < bytes.Length; ++index)
			{
				// X2 pads each byte to two digits, so 0x0A becomes "0A".
				buffer.Append(bytes[index].ToString("X2"));
			}

			return buffer.ToString();
		}
	}
}
