/*
 * Fixed-size set of bits packed into 32-bit words, most significant bit first: bit i lives in word
 * i >> 5 under mask 0x80000000 >> (i & 31). Single-bit accessors, whole-array fills and
 * word-by-word logic operations all work on the one bitPacks array, which Resize reallocates and
 * Array hands out directly.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class BitField
    {
        public const int PACK_SIZE = 32;
        /// <summary>
        /// 5 because 1 &lt;&lt; 5 equals PACK_SIZE; PACK_MODMASK then gives i % 32 for non-negative
        /// i.
        /// </summary>
        public const int PACK_SHIFT = 5;
        public const uint PACK_MODMASK = 31;
        public const uint FULL_BITS = 0xFFFFFFFF;

        int size;
        uint[] bitPacks;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BitField(int size_)
        {
            Resize(size_);
        }

        public int BitSize { [MethodImpl(MethodImplOptions.NoInlining)] get { return size; } }
        /// <summary>
        /// Rounds up: size 33 gives (33 + 31) / 32 = 2 words, and ByteCount then 2 * 32 / 8 = 8
        /// bytes.
        /// </summary>
        public int PackCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return (size + PACK_SIZE - 1) / PACK_SIZE; } }
        public int ByteCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return (PackCount * PACK_SIZE) / 8; } }

        public bool this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Get(index); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Example: index 37 goes to word 1 with bit 0x80000000 >> 5 = 0x04000000; the old
                // bit is cleared, then set again only when value is true.
                int int_index = index >> PACK_SHIFT;
                uint org = bitPacks[int_index];
                uint bit = 0x80000000 >> (int)(index & PACK_MODMASK);
                uint mask_reset = ~bit;
                uint mask_value = value ? 0xFFFFFFFF : 0;

                bitPacks[int_index] = (org & mask_reset) | (mask_value & bit);
            }
        }

        /// <summary>
        /// Returns the live array itself, so writes through it change this field, and after Resize
        /// a held reference still points at the old array.
        /// </summary>
        public uint[] Array { [MethodImpl(MethodImplOptions.NoInlining)] get { return bitPacks; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(int size_)
        {
            // Allocates a new zeroed array, so earlier bits are discarded.
            size = size_;
            bitPacks = new uint[PackCount];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetAll()
        {
            for (int i = 0; i < bitPacks.Length; i++)
                bitPacks[i] = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAll()
        {
            for (int i = 0; i < bitPacks.Length; i++)
                bitPacks[i] = FULL_BITS;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Get(int i)
        {
            // Only the array bounds are checked: a negative index throws, and indexes between
            // BitSize and the end of the last word are accepted.
            uint val = bitPacks[i >> PACK_SHIFT];
            uint bit = 0x80000000 >> (int)(i & PACK_MODMASK);
            return 0 != (val & bit);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int i)
        {
            uint bit = 0x80000000 >> (i & (int)PACK_MODMASK);
            bitPacks[i >> PACK_SHIFT] |= bit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset(int i)
        {
            uint bit = 0x80000000 >> (i & (int)PACK_MODMASK);
            bitPacks[i >> PACK_SHIFT] &= ~bit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Toggle(int i)
        {
            int barrIndex = i >> PACK_SHIFT;
            uint bit = 0x80000000 >> (i & (int)PACK_MODMASK);
            // Flips the bit with XOR and returns its new state.
            bitPacks[barrIndex] ^= bit;

            return 0 != (bitPacks[barrIndex] & bit);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CopyFrom(BitField rhs)
        {
            // Sizes must match exactly; then every word of rhs overwrites this one's.
            if (size != rhs.size)
                return false;

            rhs.bitPacks.CopyTo(bitPacks, 0);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfNot(BitField rhs)
        {
            // The ResultOf methods loop over this field's PackCount, so each operand needs at
            // least that many words; since each word is read before that same word is written,
            // this may also be one of the operands.
            int lenPack = PackCount;
            for (int i = 0; i < lenPack; i++)
            {
                bitPacks[i] = ~rhs.bitPacks[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfAnd(BitField lhs, BitField rhs)
        {
            int lenPack = PackCount;
            for (int i = 0; i < lenPack; i++)
            {
                bitPacks[i] = lhs.bitPacks[i] & rhs.bitPacks[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfOr(BitField lhs, BitField rhs)
        {
            int lenPack = PackCount;
            for (int i = 0; i < lenPack; i++)
            {
                bitPacks[i] = lhs.bitPacks[i] | rhs.bitPacks[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfXor(BitField lhs, BitField rhs)
        {
            int lenPack = PackCount;
            for (int i = 0; i < lenPack; i++)
            {
                bitPacks[i] = lhs.bitPacks[i] ^ rhs.bitPacks[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int MakeMask(int i)
        {
            return (int)(0x80000000 >> i);
        }
    }

    
}
