/*
 * Serializes any object with BinaryFormatter into a memory buffer, either to report its byte
 * length or to return the bytes. Both methods swallow every exception and signal failure with a
 * sentinel return instead of throwing.
 */
#pragma warning disable SYSLIB0011 // BinaryFormatter: obsolete in .NET, kept as the file format
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melvezo
{
    public class Measure
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Measure()
        { }

        /// <summary>
        /// object의 binary길이 반환
        /// </summary>
        /// <param name="o"></param>
        /// <returns>binary의 길이. 실패시 -1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int SizeOfSerializable(object o)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    var formatter = new BinaryFormatter();
                    // Throws for objects whose types are not serializable, and that exception
                    // lands in the empty catch below.
                    formatter.Serialize(ms, o);

                    // The length counts everything the formatter wrote, including its type
                    // metadata, not just the field data.
                    return (int)ms.Length;
                }
            }
            catch (Exception)
            {
            }

            return -1;
        }

        /// <summary>
        /// serializable object의 binary 직렬화
        /// </summary>
        /// <param name="o"></param>
        /// <returns>실패시 null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Byte[] BytesOfSerializable(object o)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(ms, o);

                    // ToArray copies only the bytes written to the stream, not its whole internal
                    // buffer.
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
