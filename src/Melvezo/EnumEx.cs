/*
 * Wraps Enum.Parse so that a failed parse gives null or default(T) instead of an exception. Flag
 * checks convert both enum values through BitConvert.Enum32ToInt and mask them.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class EnumEx
	{
		#region Parse Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Parse(Type type, string value, bool ignoreCase = false)
		{
			try
			{
				return Enum.Parse(type, value, ignoreCase);
			}
			catch (Exception)
			{
			}
			// Reached when Enum.Parse threw for any reason, including a null type or value;
			// IsParsable reads this null as failure.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Parse<T>(string value, bool ignoreCase = false)
		{
			try
			{
				return (T) Enum.Parse(typeof(T), value, ignoreCase);
			}
			catch (Exception)
			{
			}
			return default(T);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsParsable(Type type, string value, bool ignoreCase = false)
		{
			object obj = Parse(type, value, ignoreCase);
			return obj != null;
		}

		#endregion


		#region Flags.HasFlag
		// NOTE: .NET4 Enum.HasFlag는 Reflection을 이용하여 구현되어 있다...

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasFlag<T>(T e1, T e2) where T : struct
		{
			int i1 = BitConvert.Enum32ToInt(e1);
			int i2 = BitConvert.Enum32ToInt(e2);

			// True when any bit is shared, so with e2 of 6 and e1 of 2 the result is true (6 & 2 =
			// 2) even though not every bit of e2 is set.
			return (i1 & i2) != 0;
		}
		#endregion
	}
}
