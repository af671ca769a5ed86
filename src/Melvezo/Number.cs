/*
 * Static numeric helpers for clamping, solving ratios, remapping ranges, exponential easing,
 * interpolation and counting arrangements.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class Number
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Clamp(int min, int value, int max)
        {
            // If min exceeds max the result is max; for example, Clamp(10, 5, 0) gives Max(10, 5)
            // = 10, then Min(10, 0) = 0.
            return Math.Min(Math.Max(min, value), max);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Clamp(float min, float value, float max)
        {
            return Math.Min(Math.Max(min, value), max);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Proportion(float a, float b, float c)
        {
            // Solves a : b = c : x for x; for example, (2, 4, 3) gives 4 * 3 / 2 = 6.
            return b * c / a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Proportion(float a, float t, float b, float c, float d)
        {
            // Maps t from the range a..b onto the range c..d. For example, a=0, t=5, b=10, c=100,
            // d=200 gives 100 + 5 * 100 / 10 = 150. A t outside a..b extrapolates.
            return c + (t - a) * (d - c) / (b - a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Proportion(double a, double t, double b, double c, double d)
        {
            return c + (t - a) * (d - c) / (b - a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float LinearToExponential(float min, float max, float linear)
        {
            // Maps a linear value of 0 to min and 1 to max along an e^x curve. ExponentialToLinear
            // is its inverse.
            return min + (max - min) / (float)(Math.Exp(1) - 1) * ((float)Math.Exp(linear) - 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float ExponentialToLinear(float min, float max, float exponential)
        {
            return (float)Math.Log((exponential - min) * (float)(Math.Exp(1) - 1) / (max - min) + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long Factorial(long value)
        {
            long result = 1;
            // Values of 1 or less return 1. Above 20 the product exceeds the range of long.
            for (long i = 2; i <= value; ++i)
                result *= i;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long Permutation(long n, long r)
        {
            long result = 1;
            for (long i = 0; i < r; ++i)
                result *= n - i;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long Combination(long n, long r)
        {
            long result = 1;
            for (long i = 0; i < r; ++i)
                result = result * (n - i) / (i + 1);
            return result;
        }

    }
}
