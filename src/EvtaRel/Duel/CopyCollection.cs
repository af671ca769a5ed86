/*
 * Extension methods that duplicate collections at two depths. The Clone overloads call
 * ICloneable.Clone on every element or dictionary value and cast the result back. The Copy
 * overloads build a new container holding the same element references. Each returns a fresh
 * container, so adding to or removing from the copy leaves the source unchanged. With Copy, a
 * change made inside a shared element is still seen through both containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;

namespace EvtaRel.Duel
{
    public static class CopyCollection
    {
        public static IList<T> Clone<T>(this IList<T> list) where T : ICloneable
        {
            return list.Select(item => (T) item.Clone()).ToList();
        }

        /// <summary>
        /// The new set uses the default equality comparer for T, not the source's comparer. Clones
        /// that compare equal collapse into one entry, because Add ignores duplicates.
        /// </summary>
        public static HashSet<T> Clone<T>(this HashSet<T> hashSet) where T : ICloneable
        {
            HashSet<T> newHashSet = new HashSet<T>();
            foreach (T item in hashSet)
            {
                newHashSet.Add((T)item.Clone());
            }
            return newHashSet;
        }

        public static Queue<T> Clone<T>(this Queue<T> queue) where T : ICloneable
        {
            Queue<T> newQueue = new Queue<T>();
            // A Queue enumerates from front to back, so enqueuing in that order keeps the same
            // dequeue order in the copy.
            foreach (T item in queue)
            {
                newQueue.Enqueue((T)item.Clone());
            }
            return newQueue;
        }

        public static Dictionary<TKey, TValue> Copy<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            return dictionary.ToDictionary(value => value.Key, value => value.Value);
        }

        public static EnumDictionary<TKey, TValue> Copy<TKey, TValue>(this EnumDictionary<TKey, TValue> dictionary) where TKey : struct
        {
            EnumDictionary<TKey, TValue> newDictionary = new EnumDictionary<TKey, TValue>();
            foreach (var pair in dictionary)
            {
                newDictionary.Add(pair.Key, pair.Value);
            }

            return newDictionary;
        }


        public static Dictionary<TKey, TValue> Clone<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) where TValue : ICloneable
        {
            return dictionary.ToDictionary(value => value.Key, value => (TValue) value.Value.Clone());
        }

        public static EnumDictionary<TKey, TValue> Clone<TKey, TValue>(this EnumDictionary<TKey, TValue> enumDic) where TKey : struct where TValue : ICloneable
        {
            EnumDictionary<TKey, TValue> newEnumDic = new EnumDictionary<TKey, TValue>();
            foreach (var pair in enumDic)
            {
                newEnumDic.Add(pair.Key, (TValue) pair.Value.Clone());
            }

            return newEnumDic;
        }
        
        public static Queue<T> Copy<T>(this Queue<T> queue)
        {
            Queue<T> newQueue = new Queue<T>();
            foreach (T item in queue)
            {
                newQueue.Enqueue(item);
            }
            return newQueue;
        }
    }
}
