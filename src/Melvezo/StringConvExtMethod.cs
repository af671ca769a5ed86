using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	/// <summary>
	/// Extension-method forms of the StringConv helpers.
	/// </summary>
	public static class StringConvExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T ToEnum<T>(this string str, T defValue, bool ignoreCase = false)
		{
			return StringConv.ToEnum(str, defValue, ignoreCase);
		}

		/// <summary>
		/// StringConv.To in extension form: enums by member name, numbers and bool by their text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Parse<T>(this string str)
		{
			return StringConv.To<T>(str);
		}

		/// <summary>
		/// Can StringConv convert setting text into this type?
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSupported(this Type t)
		{
			return StringConv.IsSupported(t);
		}
	}
}
