/*
 * Holds a closed interval of floats as two public endpoints and provides helpers to build, shift,
 * resize, clip, merge and compare such intervals. Most operations come in pairs: a void method
 * that changes the range in place, and a method ending in Range that returns a new value and
 * leaves the receiver alone. Intersect, Bound and Restrain do the work for IntersectRange,
 * BoundRange and RestrainRange, or take it from them. Nothing keeps min at or below max; IsValid
 * reports whether it holds. The struct is serializable so Unity can store it.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    [System.Serializable]
    public struct RangeF : System.IEquatable<RangeF>
    {
        // Attributes =================
        public float  min;
        public float  max;

        /// <summary>
        /// Intersect leaves this same (0, 0) value when two ranges do not overlap.
        /// </summary>
        public static readonly RangeF Zero = new RangeF(0, 0);

        public float  Min { [MethodImpl(MethodImplOptions.NoInlining)] get { return min; }
                  [MethodImpl(MethodImplOptions.NoInlining)] set { min = value; } }
        public float  Max { [MethodImpl(MethodImplOptions.NoInlining)] get { return max; }
                  [MethodImpl(MethodImplOptions.NoInlining)] set { max = value; } }
        /// <summary>
        /// There is no absolute value here: (5, 2) gives -3.
        /// </summary>
        public float  Width { [MethodImpl(MethodImplOptions.NoInlining)] get { return max - min; } }
        /// <summary>
        /// Only an exact zero width counts, so a reversed range is not empty and a width of 1e-7 is
        /// not empty either.
        /// </summary>
        public bool   IsEmpty { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.Width == 0; } }
        public float  Center { [MethodImpl(MethodImplOptions.NoInlining)] get { return (min + max) * 0.5f; }
                         // Setting Center keeps the current width and moves both ends through
                         // SetCenter.
                         [MethodImpl(MethodImplOptions.NoInlining)] set { SetCenter(value); } }

        // Constructors =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF(RangeF r)
        {
            min = r.min;
            max = r.max;
        }

        // Static Utilities =================                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeF FromMinWidth(float left, float width)
        {
            return new RangeF(left, left + width);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeF FromCenterSize(float center, float width)
        {
            // Takes the full width and halves it: center 4, width 2 gives (3, 5), while
            // FromCenterHalfSize(4, 2) gives (2, 6).
            float halfWidth = width * 0.5f;
            return new RangeF(center - halfWidth, center + halfWidth);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeF FromCenterHalfSize(float center, float halfWidth)
        {
            return new RangeF(center - halfWidth, center + halfWidth);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeF FromTwoPoint(float x1, float x2)
        {
            // Orders the two points, so FromTwoPoint(5, 2) and FromTwoPoint(2, 5) both give (2,
            // 5).
            float min = x1 <= x2 ? x1 : x2;
            float max = x1 >= x2 ? x1 : x2;
            return new RangeF(min, max);
        }

        // Set Method (ref) =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(float min, float max)
        {
            // Set and the other void methods change the variable they are called on; called on a
            // copy, such as a struct read from a property, they leave the original unchanged.
            this.min = min;
            this.max = max;
        }
   
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMinWidth(float min, float width)
        {
            this.Set(min, min + width);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCenter(float center)
        {
            // `width` holds half the current width here, so centering (0, 4) at 10 gives (8, 12)
            // and keeps the width at 4.
            float width = this.Width * 0.5f;
            this.Set(center - width, center + width);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWidthOnCenter(float width)
        {
            // Reads the old center before min and max change, so the range grows or shrinks around
            // it: (2, 4) with width 6 gives (0, 6).
            float center = Center;
            float halfWidth = width * 0.5f;
            min = center - halfWidth;
            max = center + halfWidth;
        }

        // Set Method (new) =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(float x)
        {
            min = min + x;
            max = max + x;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF MoveRange(float x)
        {
            return new RangeF(min + x, max + x);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Intersect(RangeF r)
        {
            // Keeps the larger min and the smaller max. Disjoint ranges such as (0, 2) and (5, 8)
            // first give (5, 2) and then collapse to (0, 0), not to the gap between them. Touching
            // ranges (0, 2) and (2, 5) give (2, 2).
            min = System.Math.Max(min, r.min);
            max = System.Math.Min(max, r.max);
            if (max < min)
                min = max = 0;
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF IntersectRange(RangeF r)
        {
            // The copy keeps Intersect from changing the receiver.
            RangeF newr = new RangeF(this);
            newr.Intersect(r);
            return newr;
        }

        // Local comparison method
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersected(RangeF r)
        {
            // True only when the overlap has non-zero width. Touching ranges give (2, 2) and
            // disjoint ones give (0, 0), so both return false.
            return !(this.IntersectRange(r).IsEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsContained(RangeF r)
        {
            // Asks whether r lies inside this range, edges included: (0, 10).IsContained((2, 10))
            // is true.
            return (min <= r.min && max >= r.max);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsContained(float p)
        {
            return (min <= p && p <= max);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Merge(RangeF r)
        {
            // Includes any gap between the two ranges: (0, 1) merged with (5, 6) gives (0, 6).
            this.Set(System.Math.Min(min, r.min), System.Math.Max(max, r.max));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF MergeRange(RangeF r)
        {
            return new RangeF(System.Math.Min(min, r.min), System.Math.Max(max, r.max));            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Expand(float d)
        {
            this.Expand(d, d);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Expand(float left, float right)
        {
            // Positive values grow the range outward. Negative values shrink it and can leave min
            // above max.
            min -= left;
            max += right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF ExpandRange(float d)
        {
            return this.ExpandRange(d, d);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF ExpandRange(float left, float right)
        {
            return new RangeF(min - left, max + right);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeF Lerp(RangeF a, RangeF b, float t)
        {
            // t is not clamped. With a = (0, 2) and b = (4, 10), t = 0.5 gives (2, 6), t = 0 gives
            // a, t = 1 gives b, and t outside 0..1 extrapolates.
            float u = 1 - t;
            return new RangeF(a.min * u + b.min * t, a.max * u + b.max * t);
        }

        // Additional utilities        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Bound(RangeF bound)
        {                                    
            // The whole struct is replaced only after BoundRange returns, so if it throws this
            // range is left unchanged.
            this = this.BoundRange(bound);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF BoundRange(RangeF bound)
        {           
            float move = 0;
            // BoundRange only shifts and never resizes, so it throws when this range is wider than
            // bound; the 0.001 margin lets nearly equal float widths pass.
            if (this.Width > bound.Width + 0.001f)
            {
                throw new System.Exception("RangeF.BoundRange() : Bound Range is too small");
            }
            else
            {
                // Only one side is corrected, because a range that fits cannot stick out at both
                // ends. (0, 3) inside (1, 10) moves by 1 to (1, 4), and (8, 12) inside (0, 10)
                // moves by -2 to (6, 10). A range already inside moves by 0.
                if (min < bound.min)
                {
                    move = bound.min - min;
                }
                else if (max > bound.max)
                {
                    move = bound.max - max;
                }
            }
            
            return this.MoveRange(move);                        
        }                

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Restrain(RangeF bound)
        {
            this = this.RestrainRange(bound);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeF RestrainRange(RangeF bound)
        {
            // Never throws. It first cuts the width down to the bound's width while keeping min,
            // then shifts the way BoundRange does: (0, 10) restrained to (2, 6) becomes (0, 4),
            // then moves by 2 to (2, 6).
            RangeF newr = FromMinWidth(min, System.Math.Min(this.Width, bound.Width));
            float move = 0;
            if (newr.min < bound.min)
            {
                move = bound.min - newr.min;
            }
            else if (newr.max > bound.max)
            {
                move = bound.max - newr.max;
            }
            
            newr.Move(move);
            return newr;
        }

        // Util with Error Eps =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Approximately(RangeF rhs, float eps)
        {
            // Each endpoint is checked on its own with the same eps through the float
            // Approximately helper.
            return this.min.Approximately(rhs.min, eps) && this.max.Approximately(rhs.max, eps);
        }

        // IEquatable<RangeF> Methods =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(RangeF lhs, RangeF rhs)
        {
            // Endpoints are compared exactly, and a NaN endpoint makes a range unequal to itself.
            return lhs.min == rhs.min && lhs.max == rhs.max;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(RangeF lhs, RangeF rhs)
        {
            return !(lhs == rhs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(System.Object rhs)
        {
            // Returns false when rhs is null or not a RangeF.
            return rhs is RangeF && this == (RangeF)rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(RangeF rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Equal ranges always hash the same. Swapping min and max also gives the same hash.
            return min.GetHashCode() ^ max.GetHashCode();
        }

        // ToString Method ================= 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("RangeF({0}, {1})", min, max);
        }

        // Check Method =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid()
        {
            // Returns false for a reversed range and for a NaN width.
            return Width >= 0;
        }

    }

}
