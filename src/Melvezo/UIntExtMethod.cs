using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class UIntExtMethod
	{
		/// <summary>
		/// Buf에서 int 로 만들면 하위바이트부터 순서로 들어 있게 된다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte ByteGet(this uint value, int index)
		{
			// Index 0 is the lowest byte: 0x12345678 at index 1 gives 0x56.
			uint shift = value >> (index * 8);
			uint mask = shift & 0xff;
			return (byte)mask;
		}

		/// <summary>
		/// 값으로 넣어주면 4바이트를 채워서 돌려준다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint ByteSet(this uint value, byte b, int index)
		{
			uint mask = b;
			mask <<= (index * 8);
			uint bit = 0xff;
			bit <<= (index * 8);
			// The old byte is cleared first, so setting 0xAB at index 0 of 0x12345678 gives
			// 0x123456AB.
			value = value & ~bit;
			return value | mask;
		}
	}
}
