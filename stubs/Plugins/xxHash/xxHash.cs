// Stands in for xxHashSharp (xxHash.CalculateHash): the 32-bit xxHash digest, computed by System.IO.Hashing's XxHash32.
using System;
using System.IO.Hashing;

namespace xxHashSharp
{
    public class xxHash
    {
        /// <summary>The 32-bit xxHash of the first len bytes of buf (all of them when len is -1).</summary>
        public static uint CalculateHash(byte[] buf, int len = -1, uint seed = 0)
        {
            if (buf == null) throw new ArgumentNullException(nameof(buf));
            if (len < 0 || len > buf.Length) len = buf.Length;
            return XxHash32.HashToUInt32(new ReadOnlySpan<byte>(buf, 0, len), unchecked((int)seed));
        }
    }
}
