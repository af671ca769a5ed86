/*
 * Parses string collections into lists of longs in input order, with one overload per source type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Melvezo
{
	public static class LongEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<long> ArrayParse(string[] strings)
		{
			// The count is known up front, so the list is sized once.
			List<long> retval = new List<long>(strings.Length);
			foreach (var each in strings)
			{
				// long.Parse throws on null, non-numeric or out-of-range text, so one bad entry
				// aborts the call with no partial list.
				retval.Add(long.Parse(each));
			}

			return retval;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<long> ArrayParse(List<string> strings)
		{
			List<long> retval = new List<long>(strings.Count);
			foreach (var each in strings)
			{
				retval.Add(long.Parse(each));
			}

			return retval;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<long> ArrayParse(IEnumerable<string> strings)
		{
			// An IEnumerable gives no count, so the list grows as it fills.
			List<long> retval = new List<long>();
			foreach (var each in strings)
			{
				retval.Add(long.Parse(each));
			}

			return retval;
		}
	}
}
