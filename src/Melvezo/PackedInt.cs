/*
 * Packs several small bit fields into one int: Get and Set read and write count bits starting at
 * bit index, GetBit and SetBit handle single bits, and the two indexers are shorthand for these.
 * Because this is a struct, calling a setter on a copy, such as a value returned from a property,
 * leaves the original unchanged.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public struct PackedInt
    {
        public int Field;

        /// <summary>
        /// Entry n has its lowest n bits set, so count may range from 0 to 32, and the last entry
        /// has every bit set.
        /// </summary>
        public static readonly int[] MASKS = new[]
        {
            // count = 0
            0b_0000_0000,

            // count = 1
            0b_0000_0001,

            // count = 2
            0b_0000_0011,

            // count = 3
            0b_0000_0111,

            // count = 4
            0b_0000_1111,

            // count = 5
            0b_0001_1111,

            // count = 6
            0b_0011_1111,

            // count = 7
            0b_0111_1111,

            // count = 8
            0b_1111_1111,

            // count = 9
            0b_0000_0001_1111_1111,

            // count = 10
            0b_0000_0011_1111_1111,

            0x7FF, 0xFFF, 0x1FFF, 0x3FFF, 0x7FFF, 0xFFFF, 0x1FFFF, 0x3FFFF, 0x7FFFF, 0xFFFFF, 0x1FFFFF,
            0x3FFFFF, 0x7FFFFF, 0xFFFFFF, 0x1FFFFFF, 0x3FFFFFF, 0x7FFFFFF, 0xFFFFFFF, 0x1FFFFFFF, 0x3FFFFFFF, 0x7FFFFFFF, -1,
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PackedInt(int field)
        {
            Field = field;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Get(int index, int count)
        {
            int mask = MASKS[count];
            // The result is shifted down. For Field 0b1011_0000, index 4 and count 3, the mask
            // is 0b111 and the result is 0b011, which is 3.
            return (Field >> index) & mask;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int index, int count, int value)
        {
            int mask = MASKS[count] << index;
            // The target bits are cleared, then the shifted value is ORed in after masking, so
            // high bits of value beyond count are dropped: Set(4, 3, 0b1010) on 0 stores 0b010,
            // giving Field 0b0010_0000.
            Field = (Field & ~mask) | ((value << index) & mask);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetBit(int index)
        {
            return ((Field & (1 << index)) != 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBit(int index, bool value)
        {
            // The bit is cleared before the new one is ORed in, so writing false really resets it.
            int mask = ~(1 << index);
            int bin = value ? 1 : 0;
            Field = (Field & mask) | (bin << index);
        }

        public bool this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetBit(index); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetBit(index, value); }
        }

        public int this[int index, int count]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Get(index, count); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Set(index, count, value); }
        }
    }
}
