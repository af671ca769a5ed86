/*
 * Adds or removes a sequence of items in a HashSet and returns how many actually changed it.
 * Example: set {1} with AddRange [1, 2, 2] returns 1.
 */
using System.Collections.Generic;

namespace Melvezo
{
	public static class HashSetExtMethod
	{
		public static int AddRange<T>(this HashSet<T> set, IEnumerable<T> enumerable)
		{
			int count = 0;
			foreach (var item in enumerable)
			{
				count += set.Add(item) ? 1 : 0;
			}
			return count;
		}
		public static int RemoveRange<T>(this HashSet<T> set, IEnumerable<T> enumerable)
		{
			int count = 0;
			foreach (var item in enumerable)
			{
				count += set.Remove(item) ? 1 : 0;
			}
			return count;
		}
	}
}
