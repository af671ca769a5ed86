/*
 * Integer rectangle stored as four edges, with Width and Height derived by subtraction, an
 * edge-inclusive point test and exact component-wise equality; nothing keeps the edges in order.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Rectangle by its edges (left, top, right, bottom; top is the smaller Y). JSON goes through
    /// RectIJsonConverter.
    /// </summary>
    [Serializable, JsonConverter(typeof(RectIJsonConverter))]
    public struct RectI : IEquatable<RectI>
    {
        /// <summary>
        /// All edges 0: an empty size, yet Contains still accepts (0, 0).
        /// </summary>
        public static readonly RectI ZeroRect = new RectI(0, 0, 0, 0);

        public int left;
        public int top;
        public int right;
        public int bottom;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public RectI(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Unless the build enables checked arithmetic, these wrap on overflow: right 0 with left
        /// int.MinValue yields int.MinValue.
        /// </summary>
        public int Width { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return right - left; } }
        public int Height { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return bottom - top; } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(int x, int y)
        {
            // Inclusive of right and bottom too: (0, 0, 10, 10) accepts x from 0 to 10, 11 columns
            // though Width is 10; inverted edges contain nothing.
            return left <= x && x <= right && top <= y && y <= bottom;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(RectI lhs, RectI rhs)
        {
            // All four edges must match; both Equals overloads forward here.
            return lhs.left == rhs.left && lhs.top == rhs.top && lhs.right == rhs.right && lhs.bottom == rhs.bottom;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(RectI lhs, RectI rhs)
        {
            return !(lhs == rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(RectI rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object rhs)
        {
            return rhs is RectI && this == (RectI)rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // HashCode.Combine is seeded per process, so hashes differ between runs and must not
            // be persisted.
            return HashCode.Combine(left, top, right, bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", left, top, right, bottom);
        }
    }
}
