/*
 * Grows rectangles, either by a margin on every side or just enough to include a point.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class RectExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Rect Inflate(this Rect rect, float amount)
        {
            // Width and height grow by twice the amount because opposite edges both move. For
            // example, (0,0,10,10) inflated by 1 gives (-1,-1,12,12). A negative amount shrinks
            // the rect.
            int magnifier = 2;

            return new Rect(rect.xMin - amount, rect.yMin - amount,
                rect.width + amount * magnifier, rect.height + amount * magnifier);
        }

        /// <summary>
        /// The smallest rect that holds both rect and point; rect itself is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Rect ExpandTo(this Rect rect, Vector2 point)
        {
            return Rect.MinMaxRect(Mathf.Min(rect.xMin, point.x), Mathf.Min(rect.yMin, point.y),
                Mathf.Max(rect.xMax, point.x), Mathf.Max(rect.yMax, point.y));
        }
    }
}
