/*
 * Reads strings from a BinaryReader in three layouts: fixed-size NUL-terminated ASCII buffers,
 * characters behind a 32-bit count, and UTF-8 bytes behind a 7-bit-encoded length.
 * ReadLengthCheckedString checks that length against GetLengthLeft before reading anything. When
 * the length is negative or too large, it calls ThrowEndOfStream, which moves the stream to its
 * end and throws EndOfStreamException.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class BinaryReaderExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetLengthLeft(this BinaryReader reader)
        {
            // Reads Length and Position, so the underlying stream must be seekable.
            return reader.BaseStream.Length - reader.BaseStream.Position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadCBufferedString(this BinaryReader reader, int bufferSize)
        {
            var bytes = reader.ReadBytes(bufferSize);
            var text = Encoding.ASCII.GetString(bytes);
            // Text after the first NUL is dropped; a buffer with no NUL is returned whole.
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadCCountedString(this BinaryReader reader)
        {
            uint length = reader.ReadUInt32();
            // The prefix counts characters, not bytes; the characters are decoded with the
            // reader's own encoding.
            var chars = reader.ReadChars((int)length);
            return new string(chars);
        }

        // ↓ ReadString() 버그 개선용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadLengthCheckedString(this BinaryReader reader)
        {
            int length;
            while(true)
            {
                length = reader.Read7BitEncodedInt();
                if(length == 0) return string.Empty; 
                // Rejects a length larger than the bytes remaining, or a negative one from a
                // prefix that overflowed int, before any bytes are consumed.
                if(reader.GetLengthLeft() < length ||   // byte
                    length < 0) // overflow
                    break;
                else
                    return Encoding.UTF8.GetString(reader.ReadBytes(length));
            }

            reader.ThrowEndOfStream();  // throw
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Read7BitEncodedInt(this BinaryReader reader)
        {
            int result = 0;
            int shift = 0;
            // The shift takes the values 0, 7, 14, 21 and 28, so at most five bytes are read; if
            // the fifth byte still has its high bit set, the loop ends and FormatException is
            // thrown.
            while(shift != 35)
            {
                byte b = reader.ReadByte();
                // Each byte adds its low 7 bits at the next position; for example, bytes 0x96 0x01
                // give 0x16 | (1 << 7) = 150.
                result |= (b & 0x7F) << shift;
                shift += 7;
                if((b & 0x80) == 0)
                    return result;
            }
            throw new FormatException("Format_Bad7BitInt32");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ThrowEndOfStream(this BinaryReader reader)
        {
            reader.BaseStream.Seek(0, SeekOrigin.End);
            throw new EndOfStreamException();
        }
    }
}
