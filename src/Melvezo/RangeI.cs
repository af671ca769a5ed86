/*
 * Integer version of the same interval struct, with the same in-place and returning pairs of
 * operations. Halving uses integer division, and where a width is odd, FromCenterSize, SetCenter
 * and SetWidthOnCenter give the leftover unit to the max side so the width is kept exactly. It has
 * no Lerp or Approximately, and adds IsSame as another spelling of ==.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    [System.Serializable]
    public struct RangeI : System.IEquatable<RangeI>
    {
        // Attributes =================
        public int min;
        /// <summary>
        /// The endpoints are public and unchecked, so min may exceed max, which makes Width
        /// negative.
        /// </summary>
        public int max;

        public static readonly RangeI Zero = new RangeI(0, 0);

        public int Min  { [MethodImpl(MethodImplOptions.NoInlining)] get { return min; }
                      [MethodImpl(MethodImplOptions.NoInlining)] set { min = value; } }
        public int Max  { [MethodImpl(MethodImplOptions.NoInlining)] get { return max; } 
                      [MethodImpl(MethodImplOptions.NoInlining)] set { max = value; } }
        public int Width  { [MethodImpl(MethodImplOptions.NoInlining)] get { return max - min; } }
        public bool IsEmpty  { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.Width == 0; } }
        /// <summary>
        /// Integer division truncates toward zero: (0, 3) gives 1 and (-3, 0) gives -1.
        /// </summary>
        public int Center  { [MethodImpl(MethodImplOptions.NoInlining)] get { return (min + max) / 2; }
                   [MethodImpl(MethodImplOptions.NoInlining)] set { SetCenter(value); } }

        // Constructors =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI(RangeI r)
        {
            this.min = r.min;
            this.max = r.max;
        }

        // Static Utilities =================                
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeI FromMinWidth(int left, int width)
        {
            return new RangeI(left, left + width);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeI FromCenterSize(int center, int width)
        {
            // width / 2 drops the odd unit and width % 2 adds it back on the max side: center 10,
            // width 5 gives (8, 13), which still has width 5.
            int halfWidth = width / 2;
            return new RangeI(center - halfWidth, center + halfWidth + width % 2);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeI FromCenterHalfSize(int center, int halfWidth)
        {
            // Always gives a width of 2 * halfWidth, which is even.
            return new RangeI(center - halfWidth, center + halfWidth);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RangeI FromTwoPoint(int x1, int x2)
        {
            // Orders the points, so (7, 3) gives (3, 7).
            int min = x1 > x2 ? x2 : x1;
            int max = x1 < x2 ? x2 : x1;
            return new RangeI(min, max);
        }


        // Set Method (ref) =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
   
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMinWidth(int min, int width)
        {
            this.Set(min, min + width);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCenter(int center)
        {
            // `width` holds half the width, and Width % 2 puts the odd unit back on the max side:
            // (0, 5) centered at 10 gives (8, 13).
            int width = this.Width / 2;
            
            this.Set(center - width, center + width + this.Width % 2);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWidthOnCenter(int width)
        {
            // Center is truncated, so the new range can sit half a unit left of the old middle:
            // (0, 3) has center 1, and width 4 then gives (-1, 3).
            int center = Center;
            int halfWidth = width / 2;
            
            min = center - halfWidth;
            max = center + halfWidth + width % 2;            
        }

        // Set Method (new) =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(int x)
        {
            min = min + x;
            max = max + x;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI MoveRange(int x)
        {
            return new RangeI(min + x, max + x);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Intersect(RangeI r)
        {
            // Works as in RangeF: (0, 2) and (3, 5) collapse to (0, 0), while (0, 2) and (2, 5)
            // give the empty (2, 2).
            min = System.Math.Max(min, r.min);
            max = System.Math.Min(max, r.max);
            if (max < min)
                min = max = 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI IntersectRange(RangeI r)
        {
            RangeI newr = new RangeI(this);
            newr.Intersect(r);
            return newr;
        }

        // Local comparison method
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIntersected(RangeI r)
        {
            // Ranges that share only an endpoint return false here, even though IsContained(2) is
            // true for both (0, 2) and (2, 5).
            return !(this.IntersectRange(r).IsEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsContained(RangeI r)
        {
            return (min <= r.min && max >= r.max);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsContained(int p)
        {
            return (min <= p && p <= max);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Merge(RangeI r)
        {
            this.Set(System.Math.Min(min, r.min), System.Math.Max(max, r.max));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI MergeRange(RangeI r)
        {
            return new RangeI(System.Math.Min(min, r.min), System.Math.Max(max, r.max));            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Expand(int d)
        {
            this.Expand(d, d);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Expand(int left, int right)
        {
            // Negative values shrink the range and can leave min above max.
            min -= left;
            max += right;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI ExpandRange(int d)
        {
            return this.ExpandRange(d, d);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI ExpandRange(int left, int right)
        {
            return new RangeI(min - left, max + right);
        }

        // Additional utilities        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Bound(RangeI bound)
        {                                    
            // Assigned only after BoundRange returns, so a throw leaves this range unchanged.
            this = this.BoundRange(bound);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI BoundRange(RangeI bound)
        {           
            int move = 0;
            // Width is promoted to float for the comparison. With whole-number widths this throws
            // exactly when this range is wider than bound.
            if (this.Width > bound.Width + 0.001f)
            {
                throw new System.Exception("RangeF.BoundRange() : Bound Range is too small");
            }
            else
            {
                if (min < bound.min)
                {
                    // (0, 3) inside (1, 10) moves by 1 to (1, 4). Only one side needs correcting
                    // once the width fits.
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
        public void Restrain(RangeI bound)
        {
            this = this.RestrainRange(bound);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RangeI RestrainRange(RangeI bound)
        {
            // Cuts the width first, then shifts: (3, 12) restrained to (0, 5) becomes (3, 8), then
            // moves by -3 to (0, 5).
            RangeI newr = FromMinWidth(min, System.Math.Min(this.Width, bound.Width));
            int move = 0;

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


        // IEquatable<RangeI> Methods =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSame(RangeI rhs)
        {
            // Gives the same result as == and Equals(RangeI).
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(RangeI lhs, RangeI rhs)
        {
            return lhs.min == rhs.min && lhs.max == rhs.max;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(RangeI lhs, RangeI rhs)
        {
            return !(lhs == rhs);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(System.Object rhs)
        {
            // Returns false when rhs is null or not a RangeI.
            return rhs is RangeI && this == (RangeI)rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(RangeI rhs)
        {
            return this == rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // XOR of the raw endpoints, so swapped ranges hash alike, and so does any range with
            // min equal to max: (0, 0) and (5, 5) both give 0.
            return min ^ max;
        }

        // ToString Method ================= 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("RangeI({0}, {1})", min, max);
        }

        // Check Method =================
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValid()
        {
            // Returns false only for a reversed range.
            return (Width >= 0);
        }

    }
}
