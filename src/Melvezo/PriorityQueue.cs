using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Values ordered by key, smallest first; values with equal keys keep their enqueue order.
    /// (Not System.Collections.Generic.PriorityQueue: this one takes the key first, peeks and removes
    /// by value and can be enumerated in order.)
    /// </summary>
    public class PriorityQueue<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly List<KeyValuePair<TKey, TValue>> items = new List<KeyValuePair<TKey, TValue>>();
        private readonly IComparer<TKey> comparer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PriorityQueue() : this(Comparer<TKey>.Default)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PriorityQueue(IComparer<TKey> comparer_)
        {
            comparer = comparer_;
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return items.Count; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enqueue(TKey key, TValue value)
        {
            // Binary search for the first key greater than the new one, so equal keys stay in FIFO order.
            int lo = 0, hi = items.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) >> 1;
                if (comparer.Compare(items[mid].Key, key) <= 0) lo = mid + 1;
                else hi = mid;
            }

            items.Insert(lo, new KeyValuePair<TKey, TValue>(key, value));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyValuePair<TKey, TValue> Peek()
        {
            if (items.Count == 0) throw new InvalidOperationException("PriorityQueue is empty");
            return items[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TKey PeekKey()
        {
            return Peek().Key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TValue PeekValue()
        {
            return Peek().Value;
        }

        /// <summary>
        /// Removes the first entry and returns its value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TValue Dequeue()
        {
            var top = Peek();
            items.RemoveAt(0);
            return top.Value;
        }

        /// <summary>
        /// Removes the first entry holding the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(TValue value)
        {
            var eq = EqualityComparer<TValue>.Default;
            for (int i = 0; i < items.Count; ++i)
            {
                if (eq.Equals(items[i].Value, value))
                {
                    items.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the first entry that matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(Predicate<KeyValuePair<TKey, TValue>> match)
        {
            int index = items.FindIndex(match);
            if (index < 0) return false;
            items.RemoveAt(index);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            items.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
