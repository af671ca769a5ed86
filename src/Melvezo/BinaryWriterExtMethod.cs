using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class BinaryWriterExtMethod
    {
        // ReadLengthCheckedString() 호환용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLengthCheckedString(this BinaryWriter writer, string s)
        {
            {
                // A null s throws here. Zero is written as the single byte that the reader turns
                // back into an empty string.
                if(s.Length == 0)
                {
                    writer.Write7BitEncodedInt(0);
                    return;
                }

                var bytes = Encoding.UTF8.GetBytes(s);
                // The prefix is the UTF-8 byte count, not the character count, matching the
                // reader's byte check.
                writer.Write7BitEncodedInt(bytes.Length);
                writer.Write(bytes);
            }
        }

        // Microsoft.Net/binaryWriter.cs 에서 필요한 구문만 추출.
        // 압축 inteter encoding
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write7BitEncodedInt(this BinaryWriter writer, int value)
        {
            // Write out an integer 7 bits at a time.  The high bit of the byte,
            // when on, tells reader to continue reading more bytes.
            uint v = (uint)value;   // support negative numbers
            // Seven low bits per byte with the high bit set while more follow. Example: 300 is
            // written as 0xAC 0x02; negatives always take five bytes.
            while(v >= 0x80)
            {
                writer.Write((byte)(v | 0x80));
                v >>= 7;
            }
            writer.Write((byte)v);
        }
    }
}
