using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace Melvezo
{
	public static class ArrayExtMethod
	{
		[ContractAnnotation("array:null=>true")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return (array == null || array.Length == 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T SafeAccess<T>(this T[] array, int index)
		{
			// Both bounds are checked; an index outside the array yields the default value, and a null
			// array throws.
			return index >= 0 && index < array.Length ? array[index] : default(T);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int FindIndex<T>(this T[] array, T value)
		{
			for (var i = 0; i < array.Length; ++i)
			{
				// Uses the default equality comparer, so a null element is compared rather than
				// dereferenced.
				if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(array[i], value))
					return i;
			}

			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int FindIndexByKey<TElem, TKey>(this TElem[] array, Func<TElem, TKey, bool> keyComparer, TKey value)
		{
			for (var i = 0; i < array.Length; ++i)
			{
				if (keyComparer(array[i], value))
					return i;
			}

			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T[] Remove<T>(this T[] array, int index)
		{
			// A null or empty input yields a fresh empty array rather than null.
			if (array == null || array.Length == 0)
				return new T[0];

			// Assumes index is in range; an out-of-range index leaves no element to skip, so the
			// last copy runs past the shorter result and throws.
			var result = new T[array.Length - 1];

			var j = 0;
			for (var i = 0; i < array.Length; ++i)
			{
				if (i == index)
					continue;

				result[j] = array[i];
				++j;
			}

			return result;
		}
	}
}
