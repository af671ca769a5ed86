/*
 * Extension helpers for List<T> and non-generic IList: access from the end, fast removal that
 * breaks order, padding and trimming to a length, conditional insertion, and linear searches by
 * value, predicate or key. The FillTo methods finish through Crop, and lookups report no match as
 * -1 or default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melvezo
{
	public static class ListExtMethod
	{
		public static bool IsEmpty<T>(this List<T> list)
		{
			return 0 == list.Count;
		}

        /// <summary>
        /// Counts from the end: i = 0 gives the last element and i = 1 the one before it; an empty
        /// list or out-of-range i throws.
        /// </summary>
        public static T ReverseIndexOf<T>(this List<T> list, int i)
        {
            return list[list.Count - i - 1];
        }
        public static T LastElement<T>(this List<T> list)
        {
            return list[list.Count - 1];
        }
		/// <summary>
		/// Reads the last element before removing it so it can be returned; an empty list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static T RemoveLast<T>(this List<T> list)
		{
			T last = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return last;
		}

		/// <summary>
		/// Removes in O(1) by moving the last element into the hole, so order is not kept: [a, b,
		/// c, d] with index 1 becomes [a, d, c]. An index at the last slot copies onto itself and
		/// is then removed.
		/// </summary>
		public static void SwitchingRemoveAt<T>(this List<T> list, int index)
		{
			if (index < list.Count)
			{
				list[index] = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		public static void SwitchingRemove<T>(this List<T> list, T t)
		{
			var i = list.IndexOf(t);
			if (0 <= i)
			{
				list[i] = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		public static void Replace<T>(this List<T> list, T from, T to)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].Equals(from))
				{
					list[i] = to;
				}
			}
		}

		public static void Fill<T>(this List<T> list, int count, T item)
		{
			for (int i = 0; i < count; ++i)
			{
				list.Add(item);
			}
		}
		public static void Fill<T>(this List<T> list, int count)
		{
			for (int i = 0; i < count; ++i)
			{
				list.Add(default(T));
			}
		}
		public static void FillNewElement<T>(this List<T> list, int count) where T : new()
		{
			for (int i = 0; i < count; ++i)
			{
				list.Add(new T());
			}
		}

		/// <summary>
		/// Pads with item up to count, then Crop trims a list that was already longer, so it ends
		/// with exactly count elements.
		/// </summary>
		public static void FillTo<T>(this List<T> list, int count, T item)
		{
			for (int i = list.Count; i < count; ++i)
			{
				list.Add(item);
			}
			list.Crop(count);
		}
		public static void FillTo<T>(this List<T> list, int count)
		{
			for (int i = list.Count; i < count; ++i)
			{
				list.Add(default(T));
			}
			list.Crop(count);
		}
		public static void FillNewElementTo<T>(this List<T> list, int count) where T : new()
		{
			for (int i = list.Count; i < count; ++i)
			{
				list.Add(new T());
			}
			list.Crop(count);
		}

		public static bool AddIfNotExist<T>(this List<T> list, T item)
		{
			if (list.IndexOf(item) == -1)
			{
				list.Add(item);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inserts before the first matching element, shifting it right, or appends when nothing
		/// matches; returns the index where item landed.
		/// </summary>
		public static int InsertOrAdd<T>(this List<T> list, T item, Predicate<T> match)
		{
			var pos = list.FindIndex(match);
			if (pos != -1)
			{
				list.Insert(pos, item);
				return pos;
			}
			else
			{
				list.Add(item);
				return list.Count - 1;
			}
		}

		/// <summary>
		/// A pos below zero or at or beyond Count appends instead of throwing.
		/// </summary>
		public static int InsertOrAdd<T>(this List<T> list, int pos, T item)
		{
			if ((pos < 0) || (list.Count <= pos))
			{
				list.Add(item);
				return list.Count - 1;
			}
			else
			{
				list.Insert(pos, item);
				return pos;
			}
		}

		public static bool Remove<T>(this List<T> list, Predicate<T> match)
		{
			var i = list.FindIndex(match);
			if (i != -1)
			{
				list.RemoveAt(i);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Positive delta pads with default(T), negative delta removes from the end. Example: Count
		/// 5 and newCount 3 give delta -2, two removals, and a return of -2.
		/// </summary>
		public static int Crop<T>(this List<T> list, int newCount)
		{
			int delta = newCount - list.Count;
			for (int i = 0; i < delta; ++i)
			{
				list.Add(default(T));
			}
			for (int i = 0; i > delta; --i)
			{
				list.RemoveAt(list.Count - 1);
			}
			return delta;
		}

		public static int FindIndex<T>(this List<T> list, T value)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (EqualityComparer<T>.Default.Equals(list[i], value))
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns the first element whose selected key equals value, or default(TElem) when none
		/// does, which cannot be told apart from a stored default element.
		/// </summary>
		public static TElem FindByKey<TElem, TKey>(this List<TElem> list, Func<TElem, TKey> selector, TKey value)
		{
			foreach (var item in list)
			{
				var curKey = selector(item);
				if (curKey.Equals(value))
				{
					return item;
				}
			}
			return default(TElem);
		}
		public static int FindIndexByKey<TElem, TKey>(this List<TElem> list, Func<TElem, TKey> selector, TKey value)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				var item = list[i];
				var curKey = selector(item);
				if (curKey.Equals(value))
				{
					return i;
				}
			}
			return -1;
		}
		public static TElem FindByKey<TElem, TKey>(this List<TElem> list, Func<TElem, TKey, bool> keyComparer, TKey value)
		{
			foreach (var item in list)
			{
				if (keyComparer(item, value))
				{
					return item;
				}
			}
			return default(TElem);
		}
		public static int FindIndexByKey<TElem, TKey>(this List<TElem> list, Func<TElem, TKey, bool> keyComparer, TKey value)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				var item = list[i];
				if (keyComparer(item, value))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Descending order negates the comparer's result; List.Sort is not stable, so equal keys
		/// may end up in any order.
		/// </summary>
		public static void SortByKey<TElem, TKey>(this List<TElem> list, Func<TElem, TKey> selector, bool ascending = true)
		{
			if (ascending)
			{
				list.Sort((l, r) => Comparer<TKey>.Default.Compare(selector(l), selector(r)));
			}
			else
			{
				list.Sort((l, r) => -Comparer<TKey>.Default.Compare(selector(l), selector(r)));
			}
		}

		public static void SwitchingRemoveAt(this IList list, int index)
		{
			if (index < list.Count)
			{
				list[index] = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		public static void SwitchingRemove(this IList list, object t)
		{
			var i = list.IndexOf(t);
			if (0 <= i)
			{
				list[i] = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
	}
}
