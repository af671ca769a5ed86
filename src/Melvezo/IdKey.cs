/*
 * A 64-bit identifier held in a value type. Equality, hashing and the ordering operators all
 * compare the wrapped long. From parses text into a key, and an explicit cast returns the number.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public struct IdKey : IEquatable<IdKey>
	{
		/// <summary>
		/// Zero marks an invalid key. From returns it for any text that fails to parse, so parsing
		/// "0" gives the same result as a failure.
		/// </summary>
		public static readonly IdKey Invalid = new IdKey(0);

		private readonly long raw;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IdKey(long value)
		{
			raw = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return raw.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object rhs)
		{
			if (rhs == null)
				return false;

			// Only a boxed IdKey can compare equal. A boxed long with the same value returns
			// false.
			if (rhs.GetType() != typeof(IdKey))
				return false;

			return this == (IdKey)rhs;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(IdKey rhs)
		{
			return raw == rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// The hash XORs the upper and lower 32 bits. For example, raw 0x100000001 gives 1 ^ 1
			// = 0, the same hash as raw 0.
			int high = (int)(raw >> 32);
			int low = (int)raw;
			return high ^ low;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IdKey From(string str)
		{
			// A null, empty or out-of-range string makes TryParse fail, so Invalid is returned.
			if (long.TryParse(str, out var value))
			{
				return new IdKey(value);
			}
			return Invalid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator ==(IdKey lhs, IdKey rhs)
		{
			return lhs.raw == rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator !=(IdKey lhs, IdKey rhs)
		{
			return lhs.raw != rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator <(IdKey lhs, IdKey rhs)
		{
			return lhs.raw < rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator >(IdKey lhs, IdKey rhs)
		{
			return lhs.raw > rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator <=(IdKey lhs, IdKey rhs)
		{
			return lhs.raw <= rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator >=(IdKey lhs, IdKey rhs)
		{
			return lhs.raw >= rhs.raw;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static explicit operator long(IdKey lhs)
		{
			return lhs.raw;
		}
	}
}
