/*
 * Converts strings into bool, the integer and floating-point types, enums and string, offering
 * four styles for each type. The plain ToX methods swallow any exception and return zero, false or
 * an enum fallback; the ToX overloads with a second argument return the caller's default; TryParse
 * reports success with an out value; and ToNX returns null on failure. To<T>, TryParse<T> and the
 * Type-based To and TryParse compare the target type against each supported type in turn and
 * forward to the per-type methods. IsSupported lists the same set of types, so callers can check a
 * type before dispatching; an unsupported type yields default, null or false rather than an
 * exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class StringConv
	{
		/// <summary>
		/// The class holds no fields and every other member is static, so an instance created by
		/// this empty constructor carries no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StringConv() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSupported<T>() { return IsSupported(typeof(T)); }

		/// <summary>
		/// Returns true exactly for the types the dispatchers below handle; any other type,
		/// including a nullable such as int? or a type like decimal, returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSupported(Type t)
		{
			// A null t fails every equality test and then throws a NullReferenceException at
			// t.IsEnum.
			if (t == typeof(double) || t.IsEnum ||
				t == typeof(bool) ||
				t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) ||
				t == typeof(int) || t == typeof(uint) || t == typeof(long) || t == typeof(ulong) || t == typeof(float) ||
				t == typeof(string))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// bool.Parse throws on null or on text other than true or false in any letter case, so a
		/// failed parse and the text "false" both give false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ToBool(string str)
		{
			try
			{
				return bool.Parse(str);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Parse failures and out-of-range values both land in the catch: "300" raises an
		/// OverflowException and returns 0, the same as "abc" or null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte ToByte(string str)
		{
			try
			{
				return byte.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static sbyte ToSByte(string str)
		{
			try
			{
				return sbyte.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static short ToShort(string str)
		{
			try
			{
				return short.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ushort ToUShort(string str)
		{
			try
			{
				return ushort.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int ToInt(string str)
		{
			try
			{
				return int.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint ToUInt(string str)
		{
			try
			{
				return uint.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static long ToLong(string str)
		{
			try
			{
				return long.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ulong ToULong(string str)
		{
			try
			{
				return ulong.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float ToFloat(string str)
		{
			try
			{
				return float.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double ToDouble(string str)
		{
			try
			{
				return double.Parse(str);
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Enum.Parse accepts member names, comma-separated flag names and numeric text, and
		/// numeric text parses even when no member has that value. On any failure, including a T
		/// that is not an enum, the result is default(T), which is the zero value and may not be a
		/// declared member.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T ToEnum<T>(string str, bool ignoreCase = false)
		{
			try
			{
				return (T)Enum.Parse(typeof(T), str, ignoreCase);
			}
			catch
			{
				return default(T);
			}
		}

		/// <summary>
		/// The TryParse-based overloads never throw; null, empty, malformed or out-of-range text
		/// all return defValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ToBool(string str, bool defValue)
		{
			bool value;
			return bool.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte ToByte(string str, byte defValue)
		{
			byte value;
			return byte.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static sbyte ToSByte(string str, sbyte defValue)
		{
			sbyte value;
			return sbyte.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static short ToShort(string str, short defValue)
		{
			short value;
			return short.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ushort ToUShort(string str, ushort defValue)
		{
			ushort value;
			return ushort.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int ToInt(string str, int defValue)
		{
			int value;
			return int.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint ToUInt(string str, uint defValue)
		{
			uint value;
			return uint.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static long ToLong(string str, long defValue)
		{
			long value;
			return long.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ulong ToULong(string str, ulong defValue)
		{
			ulong value;
			return ulong.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float ToFloat(string str, float defValue)
		{
			float value;
			return float.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double ToDouble(string str, double defValue)
		{
			double value;
			return double.TryParse(str, out value) ? value : defValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T ToEnum<T>(string str, T defValue, bool ignoreCase = false)
		{
			try
			{
				return (T)Enum.Parse(typeof(T), str, ignoreCase);
			}
			catch
			{
				return defValue;
			}
		}

		/// <summary>
		/// These thin wrappers let TryParse(Type, string, out object) choose the right parser
		/// through overload resolution on the out argument's type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out bool value) { return bool.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out byte value) { return byte.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out sbyte value) { return sbyte.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out short value) { return short.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out ushort value) { return ushort.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out int value) { return int.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out uint value) { return uint.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out long value) { return long.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out ulong value) { return ulong.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out float value) { return float.TryParse(str, out value); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(string str, out double value) { return double.TryParse(str, out value); }

		/// <summary>
		/// value is set to default(T) first because an out parameter must be assigned before the
		/// catch returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParseEnum<T>(string str, out T value, bool ignoreCase = false)
		{
			value = default(T);
			try
			{
				value = (T)Enum.Parse(typeof(T), str, ignoreCase);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The nullable variants tell a failed parse apart from a real zero or false: "0" gives 0,
		/// while "x" gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool? ToNBool(string str)
		{
			bool value;
			if (bool.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static sbyte? ToNSByte(string str)
		{
			sbyte value;
			if (sbyte.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte? ToNByte(string str)
		{
			byte value;
			if (byte.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static short? ToNShort(string str)
		{
			short value;
			if (short.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ushort? ToNUShort(string str)
		{
			ushort value;
			if (ushort.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int? ToNInt(string str)
		{
			int value;
			if (int.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static uint? ToNUInt(string str)
		{
			uint value;
			if (uint.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static long? ToNLong(string str)
		{
			long value;
			if (long.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ulong? ToNULong(string str)
		{
			ulong value;
			if (ulong.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float? ToNFloat(string str)
		{
			float value;
			if (float.TryParse(str, out value)) return value;

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double? ToNDouble(string str)
		{
			double value;
			if (double.TryParse(str, out value)) return value;

			return null;
		}

		/// <summary>
		/// The struct constraint is what allows T?; a T that is a struct but not an enum makes
		/// Enum.Parse throw, which returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T? ToNEnum<T>(string str, bool ignoreCase = false) where T : struct
		{
			try
			{
				return (T)Enum.Parse(typeof(T), str, ignoreCase);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Each branch boxes the result and unboxes it as T, because C# cannot convert bool or int
		/// straight to an open type parameter. For example, To&lt;int&gt;("12") matches the int
		/// branch, calls ToInt and returns 12, while To&lt;int&gt;("x") returns 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T To<T>(string str)
		{
			var t = typeof(T);

			if (t == typeof(bool)) return (T)(object)ToBool(str);
			else if (t == typeof(byte)) return (T)(object)ToByte(str);
			else if (t == typeof(sbyte)) return (T)(object)ToSByte(str);
			else if (t == typeof(short)) return (T)(object)ToShort(str);
			else if (t == typeof(ushort)) return (T)(object)ToUShort(str);
			else if (t == typeof(int)) return (T)(object)ToInt(str);
			else if (t == typeof(uint)) return (T)(object)ToUInt(str);
			else if (t == typeof(long)) return (T)(object)ToLong(str);
			else if (t == typeof(ulong)) return (T)(object)ToULong(str);
			else if (t == typeof(float)) return (T)(object)ToFloat(str);
			else if (t == typeof(double)) return (T)(object)ToDouble(str);
			else if (t.IsEnum) return ToEnum<T>(str);
			else if (t == typeof(string)) return (T)(object)str;

			// This is reached for any unsupported T, including nullable types; it returns null for
			// reference types and the zero value otherwise.
			return default(T);
		}

		/// <summary>
		/// Each line tests the type before parsing, and &amp;&amp; short-circuits, so only the
		/// parser that matches T runs. If T matches but the parse fails, control falls through the
		/// remaining type tests, none of which match. For example, TryParse&lt;byte&gt;("300", out
		/// v) ends at the final return with false and v = 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse<T>(string str, out T value)
		{
			value = default(T);
			var t = typeof(T);

			bool boolValue; if (t == typeof(bool) && bool.TryParse(str, out boolValue)) { value = (T)(object)boolValue; return true; }
			byte byteValue; if (t == typeof(byte) && byte.TryParse(str, out byteValue)) { value = (T)(object)byteValue; return true; }
			sbyte sbyteValue; if (t == typeof(sbyte) && sbyte.TryParse(str, out sbyteValue)) { value = (T)(object)sbyteValue; return true; }
			short shortValue; if (t == typeof(short) && short.TryParse(str, out shortValue)) { value = (T)(object)shortValue; return true; }
			ushort ushortValue; if (t == typeof(ushort) && ushort.TryParse(str, out ushortValue)) { value = (T)(object)ushortValue; return true; }
			int intValue; if (t == typeof(int) && int.TryParse(str, out intValue)) { value = (T)(object)intValue; return true; }
			uint uintValue; if (t == typeof(uint) && uint.TryParse(str, out uintValue)) { value = (T)(object)uintValue; return true; }
			long longValue; if (t == typeof(long) && long.TryParse(str, out longValue)) { value = (T)(object)longValue; return true; }
			ulong ulongValue; if (t == typeof(ulong) && ulong.TryParse(str, out ulongValue)) { value = (T)(object)ulongValue; return true; }
			float floatValue; if (t == typeof(float) && float.TryParse(str, out floatValue)) { value = (T)(object)floatValue; return true; }
			double doubleValue; if (t == typeof(double) && double.TryParse(str, out doubleValue)) { value = (T)(object)doubleValue; return true; }
			// Enums are handed to TryParseEnum<T>, which resets value to default(T) itself.
			if (t.IsEnum) return TryParseEnum<T>(str, out value);
			if (t == typeof(string)) { value = (T)(object)str; return true; }

			return false;
		}

		/// <summary>
		/// This is the boxed, runtime-typed counterpart of To&lt;T&gt;. Failed parses still return
		/// boxed zero or false rather than null; null is returned only when the type itself is
		/// unsupported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object To(Type t, string str)
		{
			if (t == typeof(bool)) return ToBool(str);
			else if (t == typeof(byte)) return ToByte(str);
			else if (t == typeof(sbyte)) return ToSByte(str);
			else if (t == typeof(short)) return ToShort(str);
			else if (t == typeof(ushort)) return ToUShort(str);
			else if (t == typeof(int)) return ToInt(str);
			else if (t == typeof(uint)) return ToUInt(str);
			else if (t == typeof(long)) return ToLong(str);
			else if (t == typeof(ulong)) return ToULong(str);
			else if (t == typeof(float)) return ToFloat(str);
			else if (t == typeof(double)) return ToDouble(str);
			else if (t.IsEnum) return ToEnum(t, str);
			else if (t == typeof(string)) return str;

			return null;
		}

		/// <summary>
		/// An else-if chain picks one branch. A branch whose parse succeeds returns at once, while
		/// a failed parse leaves the chain and reaches the null assignment below, which is what
		/// guarantees value is assigned on every path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParse(Type t, string str, out object value)
		{
			if (t == typeof(bool)) { bool boolValue; if (TryParse(str, out boolValue)) { value = boolValue; return true; } }
			else if (t == typeof(byte)) { byte byteValue; if (TryParse(str, out byteValue)) { value = byteValue; return true; } }
			else if (t == typeof(sbyte)) { sbyte sbyteValue; if (TryParse(str, out sbyteValue)) { value = sbyteValue; return true; } }
			else if (t == typeof(short)) { short shortValue; if (TryParse(str, out shortValue)) { value = shortValue; return true; } }
			else if (t == typeof(ushort)) { ushort ushortValue; if (TryParse(str, out ushortValue)) { value = ushortValue; return true; } }
			else if (t == typeof(int)) { int intValue; if (TryParse(str, out intValue)) { value = intValue; return true; } }
			else if (t == typeof(uint)) { uint uintValue; if (TryParse(str, out uintValue)) { value = uintValue; return true; } }
			else if (t == typeof(long)) { long longValue; if (TryParse(str, out longValue)) { value = longValue; return true; } }
			else if (t == typeof(ulong)) { ulong ulongValue; if (TryParse(str, out ulongValue)) { value = ulongValue; return true; } }
			else if (t == typeof(float)) { float floatValue; if (TryParse(str, out floatValue)) { value = floatValue; return true; } }
			else if (t == typeof(double)) { double doubleValue; if (TryParse(str, out doubleValue)) { value = doubleValue; return true; } }
			else if (t.IsEnum) return TryParseEnum(t, str, out value);
			else if (t == typeof(string)) { value = str; return true; }

			value = null;
			return false;
		}

		/// <summary>
		/// The catch returns the first element of Enum.GetValues, not default(t), so the failure
		/// value can differ from the default(T) that ToEnum&lt;T&gt; returns. An enum with no
		/// members makes GetValue(0) throw inside the catch, and that exception escapes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object ToEnum(Type t, string str, bool ignoreCase = false)
		{
			try
			{
				return Enum.Parse(t, str, ignoreCase);
			}
			catch
			{
				return Enum.GetValues(t).GetValue(0);
			}
		}

		/// <summary>
		/// Unlike TryParseEnum&lt;T&gt;, a failure here leaves value null instead of a zero-valued
		/// enum, matching the null that TryParse(Type, ...) gives for other types.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryParseEnum(Type t, string str, out object value, bool ignoreCase = false)
		{
			try
			{
				value = Enum.Parse(t, str, ignoreCase);
				return true;
			}
			catch
			{
				value = null;
				return false;
			}
		}
	}
}
