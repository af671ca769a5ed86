/*
 * Adds List extensions: an Add that skips null items and reports whether it added, and an in-place
 * random shuffle.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    public static class ListEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AddIfNotNull<T>(this List<T> list, T obj)
        {
            // For non-nullable value types this check never succeeds, so the item is always added.
            if (obj == null)
                return false;
            list.Add(obj);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Shuffle<T>(this List<T> list)
        {
            // A fresh Random is created on each call.
            System.Random rand = new System.Random();

            List<T> shuffledList = new List<T>();

            // Moves a randomly chosen remaining item into a new list until the original is empty,
            // then copies the new order back into the same list.
            while (list.Count != 0)
            {
                int index = rand.Next(0, list.Count);
                shuffledList.Add(list[index]);
                list.RemoveAt(index);
            }

            list.AddRange(shuffledList);
        }
    }
}
