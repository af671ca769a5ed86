/*
 * Picks the later or earlier of two DateTime values; ties return either argument.
 */
using System;

namespace Melvezo
{
	public class DateTimeEx
	{
		public static DateTime Max(DateTime lhs, DateTime rhs)
		{
			if (lhs < rhs)
			{
				return rhs;
			}
			return lhs;
		}
		public static DateTime Min(DateTime lhs, DateTime rhs)
		{
			if (lhs < rhs)
			{
				return lhs;
			}
			return rhs;
		}
	}
}
