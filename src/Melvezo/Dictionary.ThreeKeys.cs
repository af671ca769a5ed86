/*
 * Stores values under three keys by mapping the first key to a two-key map from Dictionary.cs,
 * which handles the second and third keys. Each operation looks up the inner map for k1 and, if
 * there is one, passes the other two keys down; a missing inner map reads as absent. Inner maps
 * are created by the first Add for a key, and Remove does not drop them when they empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class Dictionary<TKey1, TKey2, TKey3, TValue> : IEnumerable
	{
		public Dictionary<TKey1, Dictionary<TKey2, TKey3, TValue>> Raw = new Dictionary<TKey1, Dictionary<TKey2, TKey3, TValue>>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary()
		{
		}

		/// <summary>
		/// Counts distinct first keys, not stored values; a first key whose entries were all
		/// removed still counts.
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
		public bool Add(TKey1 k1, TKey2 k2, TKey3 k3, TValue value)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				// The inner map is built with default comparers for the second and third keys.
				inner = new Dictionary<TKey2, TKey3, TValue>();
				Raw.Add(k1, inner);
			}
			return inner.Add(k2, k3, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Remove(TKey1 k1, TKey2 k2, TKey3 k3)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return false;
			}
			return inner.Remove(k2, k3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(TKey1 k1, TKey2 k2, TKey3 k3)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return false;
			}
			return inner.Contains(k2, k3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetValue(TKey1 k1, TKey2 k2, TKey3 k3, out TValue value)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				value = default(TValue);
				return false;
			}
			return inner.TryGetValue(k2, k3, out value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TValue GetOrDefault(TKey1 k1, TKey2 k2, TKey3 k3)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			if (inner == null)
			{
				return default(TValue);
			}
			return inner.GetOrDefault(k2, k3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			Raw.Clear();
		}

		/// <summary>
		/// Gives the number of distinct second keys under k1, or 0 when k1 has no inner map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetCount(TKey1 k1)
		{
			Dictionary<TKey2, TKey3, TValue> inner = Raw.GetOrDefault(k1);
			return (inner != null) ? inner.Count : 0;
		}

		/// <summary>
		/// Yields each first key with its inner two-key map, not flattened entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return Raw.GetEnumerator();
		}
	}
}
