/*
 * Keeps a one-to-one pairing between two sets of values using two dictionaries, one for each
 * direction. Add, RemoveFirst, RemoveSecond and Clear update both dictionaries together, so each
 * pair can be looked up from either side. Lookups read whichever map is keyed by the caller's
 * value, and enumeration yields the first-to-second pairs. Writing to either public map directly
 * skips the upkeep of the other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class BiDictionary<TFirst, TSecond> : IEnumerable, IEnumerable<KeyValuePair<TFirst, TSecond>>
	{
		/// <summary>
		/// Keyed by first values; the methods below keep it the mirror of SecondToFirst.
		/// </summary>
		public Dictionary<TFirst, TSecond> FirstToSecond = new Dictionary<TFirst, TSecond>();

		public Dictionary<TSecond, TFirst> SecondToFirst = new Dictionary<TSecond, TFirst>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Add(TFirst first, TSecond second)
		{
			// The result reflects only the first-to-second side. When a key or value is re-paired,
			// its old partner is dropped from both sides first.
			TSecond oldSecond;
			// The comparison uses SecondToFirst's comparer, so "equal" means the same as when
			// matching that map's keys, and re-adding an existing pair removes nothing. Example:
			// with 1 paired to "a", Add(1, "b") removes the stale "a" entry here.
			if (FirstToSecond.TryGetValue(first, out oldSecond) && !SecondToFirst.Comparer.Equals(oldSecond, second))
			{
				SecondToFirst.Remove(oldSecond);
			}
			TFirst oldFirst;
			// This is the same check from the other side: if second is already paired with a
			// different first, that first's entry is dropped so it no longer leads to second.
			if (SecondToFirst.TryGetValue(second, out oldFirst) && !FirstToSecond.Comparer.Equals(oldFirst, first))
			{
				FirstToSecond.Remove(oldFirst);
			}
			bool result = FirstToSecond.AddOrUpdate(first, second);
			// Adding (1,"a") and then (2,"a") leaves "a" pointing to 2 and drops the pair for 1.
			SecondToFirst.AddOrUpdate(second, first);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RemoveFirst(TFirst first)
		{
			// The value is read before the key is removed because it is needed to find and remove
			// the matching entry in SecondToFirst.
			if (FirstToSecond.ContainsKey(first))
			{
				TSecond val = FirstToSecond[first];
				FirstToSecond.Remove(first);
				SecondToFirst.Remove(val);
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RemoveSecond(TSecond second)
		{
			// The partner is read first for the same reason as in RemoveFirst.
			if (SecondToFirst.ContainsKey(second))
			{
				TFirst val = SecondToFirst[second];
				FirstToSecond.Remove(val);
				SecondToFirst.Remove(second);
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsFirst(TFirst first)
		{
			return FirstToSecond.ContainsKey(first);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsSecond(TSecond second)
		{
			return SecondToFirst.ContainsKey(second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetValueFirst(TFirst first, out TSecond second)
		{
			return FirstToSecond.TryGetValue(first, out second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetValueSecond(TSecond second, out TFirst first)
		{
			return SecondToFirst.TryGetValue(second, out first);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TSecond GetOrDefaultByFirst(TFirst first)
		{
			return FirstToSecond.GetOrDefault(first);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TFirst GetOrDefaultBySecond(TSecond second)
		{
			return SecondToFirst.GetOrDefault(second);
		}

		/// <summary>
		/// This uses the indexer, so an absent key throws KeyNotFoundException, unlike the
		/// OrDefault variants.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TSecond ToSecond(TFirst first)
		{
			return FirstToSecond[first];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TFirst ToFirst(TSecond second)
		{
			return SecondToFirst[second];
		}

		/// <summary>
		/// This does the same lookup as GetOrDefaultByFirst.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TSecond ToSecondOrDefault(TFirst first)
		{
			return FirstToSecond.GetOrDefault(first);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TFirst ToFirstOrDefault(TSecond second)
		{
			return SecondToFirst.GetOrDefault(second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			FirstToSecond.Clear();
			SecondToFirst.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumeration walks only the first-to-second side.
			return FirstToSecond.GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator()
		{
			return FirstToSecond.GetEnumerator();
		}
	}
}
