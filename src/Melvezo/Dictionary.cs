/*
 * Stores values under two keys as a dictionary from the first key to an inner dictionary keyed by
 * the second. Each operation finds the inner dictionary for k1, treating a missing one as having
 * no entries, and then works on k2 inside it. Add creates the inner dictionary the first time a
 * key is used. The three-key map in Dictionary.ThreeKeys.cs uses this class as its inner level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class Dictionary<TKey1, TKey2, TValue> : IEnumerable
	{
		/// <summary>
		/// This comparer is passed to every inner dictionary that Add creates; null gives the
		/// default comparer.
		/// </summary>
		private IEqualityComparer<TKey2> secondKeyComparer;

		public Dictionary<TKey1, Dictionary<TKey2, TValue>> Raw;

		/// <summary>
		/// Counts first keys, not stored values; Remove leaves an emptied inner dictionary in
		/// place, so its key still counts.
		/// </summary>
		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Raw.Count;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary(IEqualityComparer<TKey1> firstKeyComparer_ = null, IEqualityComparer<TKey2> secondKeyComparer_ = null)
		{
			Raw = new Dictionary<TKey1, Dictionary<TKey2, TValue>>(firstKeyComparer_);
			secondKeyComparer = secondKeyComparer_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Add(TKey1 k1, TKey2 k2, TValue value)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				// Created once per first key; later Adds for the same k1 reuse it and its
				// comparer.
				inner = new Dictionary<TKey2, TValue>(secondKeyComparer);
				Raw.Add(k1, inner);
			}
			return inner.AddOrUpdate(k2, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Remove(TKey1 k1, TKey2 k2)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return false;
			}
			return inner.Remove(k2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(TKey1 k1, TKey2 k2)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return false;
			}
			return inner.ContainsKey(k2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetValue(TKey1 k1, TKey2 k2, out TValue value)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				value = default(TValue);
				return false;
			}
			return inner.TryGetValue(k2, out value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TValue GetOrDefault(TKey1 k1, TKey2 k2)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return default(TValue);
			}
			return inner.GetOrDefault(k2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<TKey2, TValue> GetOrDefault(TKey1 k1)
		{
			return Raw.GetOrDefault(k1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			Raw.Clear();
		}

		/// <summary>
		/// Gives the number of entries under k1, or 0 when k1 has no inner dictionary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetCount(TKey1 k1)
		{
			Dictionary<TKey2, TValue> inner = Raw.GetOrDefault(k1);
			return (inner != null) ? inner.Count : 0;
		}

		/// <summary>
		/// Yields first keys paired with their inner dictionaries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return Raw.GetEnumerator();
		}
	}
}
