/*
 * A mutable 2D point with float components, used alongside Unity's Vector2 and Vector3 and the
 * integer PointI. Its four constructors accept raw floats, another PointF, a PointI or a Vector2.
 * It offers in-place clamping, Euclidean, squared and Manhattan distances, and component-wise
 * arithmetic. Equality compares both floats exactly. A separate comparer gives PointI field-wise
 * equality for hashed collections.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Serializable lets Unity serialize the public x and y fields, while JSON output is produced
    /// by PointFJsonConverter.
    /// </summary>
    [Serializable, JsonConverter(typeof(PointFJsonConverter))]
    public struct PointF : IEquatable<PointF>
    {
        /// <summary>
        /// Zero is a readonly field holding a mutable struct, so calling Clamp on PointF.Zero
        /// changes a temporary copy and Zero itself stays (0, 0).
        /// </summary>
        public static readonly PointF Zero = new PointF(0, 0);

        /// <summary>
        /// These public fields are the real storage; the X and Y properties simply read and write
        /// them.
        /// </summary>
        public float x;
        public float y;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PointF(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PointF(PointF pos)
        {
            this.x = pos.x;
            this.y = pos.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PointF(PointI pos)
        {
            this.x = pos.x;
            this.y = pos.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PointF(Vector2 pos)
        {
            this.x = pos.x;
            this.y = pos.y;
        }

        public float X
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return x; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { x = value; }
        }

        public float Y
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return y; }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set { y = value; }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clamp(PointF min, PointF max)
        {
            // Each axis is clamped separately, with the lower bound passed first and the upper
            // bound last.
            X = Number.Clamp(min.X, X, max.X);
            Y = Number.Clamp(min.Y, Y, max.Y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Clamp(RectF bound)
        {
            // Y is clamped with top as the lower bound and bottom as the upper bound.
            X = Number.Clamp(bound.left, X, bound.right);
            Y = Number.Clamp(bound.top, Y, bound.bottom);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float Distance(PointF pos)
        {
            float dx = this.x - pos.x;
            float dy = this.y - pos.y;
            // The square root is taken in double and then narrowed to float. For example, from (0,
            // 0) to (3, 4): dx = -3, dy = -4, 9 + 16 = 25, and the result is 5.
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float DistanceSqr(PointF pos)
        {
            float dx = this.x - pos.x;
            float dy = this.y - pos.y;
            // Omitting the square root keeps the same ordering between distances, so this value
            // can be used to compare distances without calling Sqrt.
            return dx * dx + dy * dy;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float TaxiDistance(PointF pos)
        {
            // Sums the absolute differences on each axis; from (1, 2) to (4, -2) gives 3 + 4 = 7.
            return (float)(Math.Abs(this.x - pos.x) + Math.Abs(this.y - pos.y));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector2 ToVector2()
        {
            return new Vector2(this.x, this.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector3 ToVector3()
        {
            // The z component is always 0.
            return new Vector3(this.x, this.y, 0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            // string.Format without a provider uses the current culture, so the decimal separator
            // can vary by culture.
            return string.Format("{0}, {1}", x, y);
        }

        //basic operators

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator -(PointF lhs)
        {
            return new PointF(-lhs.x, -lhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator +(PointF lhs, PointF rhs)
        {
            return new PointF(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator -(PointF lhs, PointF rhs)
        {
            return new PointF(lhs.x - rhs.x, lhs.y - rhs.y);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator *(PointF lhs, PointF rhs)
        {
            // Multiplies each component separately; this is not a dot product. For example, (2, 3)
            // * (4, 5) = (8, 15).
            return new PointF(lhs.x * rhs.x, lhs.y * rhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator /(PointF lhs, PointF rhs)
        {
            // Float division by a zero component gives infinity or NaN rather than throwing.
            return new PointF(lhs.x / rhs.x, lhs.y / rhs.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator *(PointF lhs, float scalar)
        {
            return new PointF(lhs.x * scalar, lhs.y * scalar);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator *(float scalar, PointF lhs)
        {
            return new PointF(lhs.x * scalar, lhs.y * scalar);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PointF operator /(PointF lhs, float scalar)
        {
            return new PointF(lhs.x / scalar, lhs.y / scalar);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(PointF lhs, PointF rhs)
        {
            // Exact float comparison; a NaN component makes a point unequal even to itself.
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(PointF lhs, PointF rhs)
        {
            return lhs.x != rhs.x ||
                lhs.y != rhs.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator Vector2(PointF point)
        {
            return new Vector2(point.x, point.y);
        }

        /// <summary>
        /// With implicit conversions in both directions, a Vector2 can be passed wherever a PointF
        /// is expected, and the reverse.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator PointF(Vector2 v)
        {
            return new PointF(v.x, v.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object rhs)
        {
            // Only a boxed PointF can match; a boxed Vector2 returns false even though an implicit
            // conversion exists.
            return rhs is PointF && this == (PointF)rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(PointF rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from a fixed seed and folds in each component's hash with a multiply-add;
                // unchecked lets the arithmetic wrap instead of throwing on overflow.
                int hash = 1502939027;
                hash = hash * -1521134295 + x.GetHashCode();
                hash = hash * -1521134295 + y.GetHashCode();
                return hash;
            }
        }
    }

    public class PointIEqualityComparer : IEqualityComparer<PointI>
    {
        public static PointIEqualityComparer Default = new PointIEqualityComparer();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Equals(PointI lhs, PointI rhs)
        {
            // Equality compares the two fields directly, while hashing below uses PointI's own
            // GetHashCode.
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetHashCode(PointI x)
        {
            return x.GetHashCode();
        }
    }
}
