/*
 * Returns a copy of the color with its alpha replaced; the caller's struct stays unchanged.
 */
using UnityEngine;

namespace Melvezo
{
    public static class ColorExtMethod
    {
        public static Color OverrideAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}
