/*
 * Picks random elements and booleans using one shared static Random.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class RandomEx
    {
        public static Random Random = new Random();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RandomEx() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Range<T>(List<T> list)
        {
            if (list.Count == 0)
                return default;
            // Next returns a non-negative int, so the remainder falls in 0..Count-1. An empty list
            // returns default instead of reaching a modulo by zero.
            int randomIndex = (int)(Random.Next() % list.Count);
            return list[randomIndex];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Range<T>(T[] array)
        {
            if (array.Length == 0)
                return default;
            int randomIndex = (int)(Random.Next() % array.Length);
            return array[randomIndex];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CoinToss()
        {
            int randomIndex = Random.Next() % 2;
            // An even draw gives true.
            return randomIndex == 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Probability(float p)
        {
            // NextDouble lies in [0, 1), so a p of 1 or more always returns true and a negative p
            // never does.
            return Random.NextDouble() <= p;
        }
    }
}
