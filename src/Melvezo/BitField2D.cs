/*
 * Wraps a one-dimensional BitField as a width-by-height bit grid stored row-major, so cell (x, y)
 * maps to flat bit y * width + x. Whole-grid operations (clear, fill, copy, not/and/or/xor) go
 * straight to BitField. The offset variants place a second grid with its top-left at (offsetX,
 * offsetY), clip it to this grid's bounds, and combine only the overlapping cells in place.
 * ResultOfOr2 and ScanHorizon2 skip the per-bit indexer and work on the raw uint packs through
 * GetBits and SetBits, which move a run of up to 32 bits of one row as a single left-aligned word.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>비트 행렬</summary>
    public class BitField2D
    {
        /// <summary>필드 폭</summary>
        private int width;

        /// <summary>필드 높이</summary>
        private int height;

        /// <summary>비트 필드</summary>
        private BitField field;

        /// <summary>폭</summary>
        public int Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.width; }
        }

        /// <summary>높이</summary>
        public int Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.height; }
        }

        /// <summary>영역 크기</summary>
        public PointI AreaSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return new PointI(this.width, this.height); }
        }

        /// <summary>비트 개수</summary>
        public int BitSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.width * this.height; }
        }

        /// <summary>버퍼 크기(PackType 단위)</summary>
        public int PackCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.field.PackCount; }
        }

        /// <summary>버퍼 크기(Byte 단위)</summary>
        public int ByteCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.field.ByteCount; }
        }

        /// <summary>인덱서</summary>
        public bool this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.Get(x, y); }
            // The setter uses the field indexer with the same row-major index as Get. x is not
            // checked against width, so with width 10 the cell (10, 0) is the same bit as (0, 1).
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.field[y * this.width + x] = value; }
        }

        /// <summary>언더라잉 배열</summary>
        public uint[] RawArray
        {
            // GetBits and SetBits reach the packs through this property and treat grid bit 0 as
            // the most significant bit of pack 0.
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.field.Array; }
        }

        /// <summary>설정값 지우기</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetAll()
        {
            this.field.ResetAll();
        }

        /// <summary>비트 값 모두 설정</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAll()
        {
            this.field.SetAll();
        }

        /// <summary>지정 위치의 비트 값 반환</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Get(int x, int y)
        {
            // Row-major flat index: with width 10, (3, 2) reads bit 23.
            return this.field.Get(y * this.width + x);
        }

        /// <summary>지정 위치의 비트 값 켜기</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int x, int y)
        {
            this.field.Set(y * this.width + x);
        }

        /// <summary>지정 위치의 비트 값 끄기</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset(int x, int y)
        {
            this.field.Reset(y * this.width + x);
        }

        /// <summary>지정 위치의 비트 값 반전</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Toggle(int x, int y)
        {
            return this.field.Toggle(y * this.width + x);
        }

        /// <summary>복사. 크기가 다르면 false</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CopyFrom(BitField2D rhs)
        {
            // Width and height are compared separately. On a mismatch this grid is left untouched
            // and false is returned.
            if (this.width != rhs.width)
            {
                return false;
            }

            if (this.height != rhs.height)
            {
                return false;
            }

            this.field.CopyFrom( rhs.field);
            return true;
        }
        
        /// <summary>not 연산 결과 대입</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfNot(BitField2D rhs)
        {
            // Unlike CopyFrom, no dimension comparison is made here or in the other whole-grid
            // operators; the underlying fields are handed to BitField as they are.
            this.field.ResultOfNot(rhs.field);
        }

        /// <summary>and 연산 결과 대입</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfAnd(BitField2D lhs, BitField2D rhs)
        {
            this.field.ResultOfAnd(lhs.field, rhs.field);
        }

        /// <summary>or 연산 결과 대입</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfOr(BitField2D lhs, BitField2D rhs)
        {
            this.field.ResultOfOr(lhs.field, rhs.field);
        }

        /// <summary>xor 연산 결과 대입</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfXor(BitField2D lhs, BitField2D rhs)
        {
            this.field.ResultOfXor(lhs.field, rhs.field);
        }

        /// <summary>and 연산 결과 대입. offset 지정(Bit by Bit)</summary>
        /// <param name="offsetX">this의 x 옵셋. '0 <= x'</param>
        /// <param name="offsetY">this의 y 옵셋. '0 <= y'</param>
        /// <param name="rhs">피연산자</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfAnd(int offsetX, int offsetY, BitField2D rhs)
        {
            // Clip rhs to this grid: x1..x2 and y1..y2 are half-open ranges in this grid's
            // coordinates. Example: this 10x10 and rhs 4x4 at (-2, 8) give x 0..2 and y 8..10,
            // which touch rhs columns 2..3 and rows 0..1, so negative offsets are clipped as well.
            var x1 = Math.Max(0, offsetX);
            var x2 = Math.Min(this.width, offsetX + rhs.width);
            var y1 = Math.Max(0, offsetY);
            var y2 = Math.Min(this.height, offsetY + rhs.height);

            var y = y1;
            // ry and rx are the matching rhs coordinates and advance in step with y and x. When
            // the overlap is empty, the loops simply don't run.
            var ry = y - offsetY;
            while (y < y2)
            {
                var x = x1;
                var rx = x - offsetX;
                while (x < x2)
                {
                    // Only cells inside the overlap change. Cells of this grid outside rhs keep
                    // their value, so this and does not clear them.
                    this.field[y * this.width + x] = this.field[y * this.width + x] & rhs.field[ry * rhs.width + rx];
                    ++x;
                    ++rx;
                }

                ++y;
                ++ry;
            }
        }

        /// <summary>or 연산 결과 대입. offset 지정(Bit by Bit)</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfOr(int offsetX, int offsetY, BitField2D rhs)
        {
            // Same clipping as the offset ResultOfAnd, with rx and ry again tracking rhs
            // coordinates.
            var x1 = Math.Max(0, offsetX);
            var x2 = Math.Min(this.width, offsetX + rhs.width);
            var y1 = Math.Max(0, offsetY);
            var y2 = Math.Min(this.height, offsetY + rhs.height);

            var y = y1;
            var ry = y - offsetY;
            while (y < y2)
            {
                var x = x1;
                var rx = x - offsetX;
                while (x < x2)
                {
                    this.field[y * this.width + x] = this.field[y * this.width + x] | rhs.field[ry * rhs.width + rx];
                    ++x;
                    ++rx;
                }

                ++y;
                ++ry;
            }
        }

        /// <summary>or 연산 결과 대입. offset 지정(Bits by Bits)</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfOr2(int offsetX, int offsetY, BitField2D rhs)
        {
            // Same clipping as the bit-by-bit variant, but each row's overlap moves as one word.
            // x2 - x1 must not exceed 32 for GetBits and SetBits to carry every bit.
            var x1 = Math.Max(0, offsetX);
            var x2 = Math.Min(this.width, offsetX + rhs.width);
            var width = x2 - x1;
            // With no horizontal overlap, return early; an empty or inverted column range would
            // make GetBits compute masks for a run that doesn't exist.
            if (width <= 0)
                return;

            var y1 = Math.Max(0, offsetY);
            var y2 = Math.Min(this.height, offsetY + rhs.height);
            
            // rx1..rx2 is the rhs column range that lines up with x1..x2.
            var rx1 = x1 - offsetX;
            var rx2 = x2 - offsetX;
            
            var y = y1;
            var ry = y - offsetY;
            
            while (y < y2)
            {
                // Both reads are left-aligned with zeros past the run, so the OR is zero there
                // too, as SetBits requires.
                var bits = this.GetBits(x1, x2, y) | rhs.GetBits(rx1, rx2, ry);
                this.SetBits(x1, x2, y, bits);
                ++y;
                ++ry;
            }
        }

        /// <summary>xor 연산 결과 대입. offset 지정(Bit by Bit)</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResultOfXor(int offsetX, int offsetY, BitField2D rhs)
        {
            // Same clipping as the offset ResultOfAnd.
            var x1 = Math.Max(0, offsetX);
            var x2 = Math.Min(this.width, offsetX + rhs.width);
            var y1 = Math.Max(0, offsetY);
            var y2 = Math.Min(this.height, offsetY + rhs.height);

            var y = y1;
            var ry = y - offsetY;
            while (y < y2)
            {
                var x = x1;
                var rx = x - offsetX;
                while (x < x2)
                {
                    // Overlap cells flip wherever the matching rhs cell is set.
                    this.field[y * this.width + x] = this.field[y * this.width + x] ^ rhs.field[ry * rhs.width + rx];
                    ++x;
                    ++rx;
                }

                ++y;
                ++ry;
            }
        }

        /// <summary>설정된 비트를 찾아 X 좌표 반환. 찾지 못하면 startX-endX 범위 밖의 값을 반환</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ScanHorizon2(int startX, int endX, int y)
        {
            // The run is read left-aligned, so startX sits in bit 31 and the leading-zero count is
            // the distance from startX to the first set bit. Example: startX 5 and bits 0x20000000
            // give 2, returning 7. Min caps the result at endX, the exclusive end, which means no
            // set bit was found.
            var bits = this.GetBits(startX, endX, y);
            var v = (int) bits;
            return Math.Min(startX + v.CountLeadingZeroes(), endX);
        }

        /// <summary>범위 내 비트 값 반환 (left aligned)</summary>
        /// <param name="startX">시작 위치. inclusive</param>
        /// <param name="endX">끝 위치. exclusive</param>
        /// <param name="y">y 위치</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetBits(int startX, int endX, int y)
        {
            // These are the flat bit numbers of the first and last cell. Position 0 in a 32-bit
            // pack is its most significant bit, so mask1 keeps positions from startPos onward and
            // mask2 keeps positions up to the last cell.
            var offset = y * this.width;
            var startBit = offset + startX;
            var endBit = offset + endX - 1;
            var startPack = startBit / 32;
            var endPack = endBit / 32;
            var startPos = startBit % 32;
            var endPos = 31 - endBit % 32;
            var mask1 = uint.MaxValue >> startPos;
            var mask2 = uint.MaxValue << endPos;

            // Example of a single-pack run: width 40, y 1, x 30..38 gives bits 70..77, all in pack
            // 2 at positions 6..13. The masked bits shift left by 6 to land in bits 31..24.
            if (startPack == endPack)
            {
                return (this.RawArray[startPack] & (mask1 & mask2)) << startPos;
            }
            
            {
                // The run straddles a pack boundary. The tail of the start pack moves to the top,
                // and the head of the end pack is shifted right by 32 - startPos to follow it.
                // Example: width 40, y 1, x 20..40 puts 4 bits from pack 1 in bits 31..28 and 16
                // bits from pack 2 in bits 27..12. Only two packs are read, so the run must span
                // at most 32 bits.
                var bits = (this.RawArray[startPack] & mask1) << startPos;
                var bits2 = (this.RawArray[endPack] & mask2) >> (32-startPos);
                return bits | bits2;
            }
        }

        /// <summary>범위 내 비트 값 설정 (left aligned)</summary>
        /// <param name="startX">시작 위치. inclusive</param>
        /// <param name="endX">끝 위치. exclusive</param>
        /// <param name="y">y 위치</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetBits(int startX, int endX, int y, uint bits)
        {
            // Same pack and mask arithmetic as GetBits, run in reverse: bits arrives left-aligned
            // and is shifted back down to startPos.
            var offset = y * this.width;
            var startBit = offset + startX;
            var endBit = offset + endX - 1;
            var startPack = startBit / 32;
            var endPack = endBit / 32;
            var startPos = startBit % 32;
            var endPos = 31 - endBit % 32;
            var mask1 = uint.MaxValue >> startPos;
            var mask2 = uint.MaxValue << endPos;

            if (startPack == endPack)
            {
                // Bits past the run must be zero in the argument. The mask only clears the target
                // run, so any extra bit would be ORed into neighbouring cells.
                bits >>= startPos;
                var mask = ~(mask1 & mask2);
                this.RawArray[startPack] = (this.RawArray[startPack] & mask) | bits;
                return;
            }
            else
            {
                // bits1 fills the start pack from startPos to its end, and bits2 fills the leading
                // positions of the end pack. ~mask1 and ~mask2 keep the cells before and after the
                // run.
                var bits1 = bits >> startPos;
                var bits2 = bits << (32 - startPos);
                this.RawArray[startPack] = (this.RawArray[startPack] & ~mask1) | bits1;
                this.RawArray[endPack] = (this.RawArray[endPack] & ~mask2) | bits2;
            }
        }
    }
}
