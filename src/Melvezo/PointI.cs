/*
 * Integer 2D point with public mutable coordinates, component-wise addition and subtraction, a
 * float Vector2 conversion and value equality; ==, != and both Equals overloads compare x and y,
 * and GetHashCode mixes the same two fields so equal points hash alike.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Integer point, the counterpart of PointF. JSON goes through PointIJsonConverter.
    /// </summary>
    [Serializable, JsonConverter(typeof(PointIJsonConverter))]
    public struct PointI : IEquatable<PointI>
    {
        public static readonly PointI Zero = new PointI(0, 0);
        public static readonly PointI One = new PointI(1, 1);

        public int x;
        public int y;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PointI(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int X
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return x; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { x = value; }
        }

        public int Y
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return y; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { y = value; }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector2 ToVector2()
        {
            // Each int becomes a float, exact only up to 2^24: 16777217 turns into 16777216.
            return new Vector2(this.x, this.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            // A point (3, -4) prints as 3, -4 with no brackets.
            return string.Format("{0}, {1}", x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointI operator +(PointI lhs, PointI rhs)
        {
            // No overflow check here, so unless the build enables checked arithmetic, int.MaxValue
            // + 1 wraps to int.MinValue.
            return new PointI(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointI operator -(PointI lhs, PointI rhs)
        {
            return new PointI(lhs.x - rhs.x, lhs.y - rhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(PointI lhs, PointI rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(PointI lhs, PointI rhs)
        {
            // Exact negation of ==: differing in either coordinate is enough.
            return lhs.x != rhs.x || lhs.y != rhs.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object rhs)
        {
            // False for null and for any boxed type other than PointI.
            return rhs is PointI && this == (PointI)rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(PointI rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            // unchecked keeps the multiply-add from throwing on overflow even in a checked build.
            unchecked
            {
                int hash = 1502939027;
                // x is multiplied once more than y, so swapping the coordinates generally changes
                // the hash.
                hash = hash * -1521134295 + x;
                hash = hash * -1521134295 + y;
                return hash;
            }
        }
    }
}
