/*
 * Float helpers. IsInt tests closeness to the nearest whole number with Mathf.Approximately. Round
 * and RoundToInt round halves away from zero, so 2.5 gives 3 and -2.5 gives -3, whereas
 * Mathf.Round gives 2 for 2.5.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class MathfEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInt(float x)
        {
            return Mathf.Approximately(x, Mathf.Round(x));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Distance(float a, float b)
        {
            // Absolute difference, so Distance(-1, 3) = 4.
            return Mathf.Abs(a - b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Round(float x)
        {
            return (float)Math.Round(x, MidpointRounding.AwayFromZero);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RoundToInt(float x)
        {
            return (int)Math.Round(x, MidpointRounding.AwayFromZero);
        }
    }
}
