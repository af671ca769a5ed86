/*
 * Float rectangle stored as four edges, with Width and Height derived by subtraction, an
 * edge-inclusive point test and exact component-wise equality shared by ==, != and both Equals
 * overloads; nothing keeps the edges in order.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Rectangle by its edges (left, top, right, bottom; top is the smaller Y). JSON goes through
    /// RectFJsonConverter.
    /// </summary>
    [Serializable, JsonConverter(typeof(RectFJsonConverter))]
    public struct RectF : IEquatable<RectF>
    {
        /// <summary>
        /// All edges 0: Width and Height are 0 and Contains holds only for (0, 0).
        /// </summary>
        public static readonly RectF ZeroRect = new RectF(0, 0, 0, 0);

        public float left;
        public float top;
        public float right;
        public float bottom;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public RectF(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Edges (10, 0, 30, 5) give Width 20; a right edge below left gives a negative width.
        /// </summary>
        public float Width { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return right - left; } }
        public float Height { [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return bottom - top; } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Contains(float x, float y)
        {
            // Inclusive on all four edges, so (10, 5) is inside (0, 0, 10, 5); with right < left
            // or bottom < top nothing is inside, and a NaN coordinate never is.
            return left <= x && x <= right && top <= y && y <= bottom;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(RectF lhs, RectF rhs)
        {
            // Exact float comparison: a NaN edge makes a rect unequal even to itself.
            return lhs.left == rhs.left && lhs.top == rhs.top && lhs.right == rhs.right && lhs.bottom == rhs.bottom;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(RectF lhs, RectF rhs)
        {
            return !(lhs == rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(RectF rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object rhs)
        {
            return rhs is RectF && this == (RectF)rhs;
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
