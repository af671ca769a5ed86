using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Melvezo {
    /// <summary>
    /// Provides functions to convert numbers from base-10 to another base in string form and vice versa.
    /// </summary>
    public class BaseConverter {


        #region Base36
        /// <summary>
        /// Converts a base-10 number to a Base36 string.
        /// </summary>
        /// <param name="value">The number to convert.</param>
        /// <returns>A Base36 string.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ToBase36(long value) {
            return ToBaseN("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", value);
        }

        /// <summary>
        /// Converts a Base36 string to a base-10 number.
        /// </summary>
        /// <param name="str">The Base36 string to convert.</param>
        /// <returns>A base-10 number.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Base36ToInt(string str) {
            return (int)BaseNToLong("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", str);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long Base36ToLong(string str) {
            return BaseNToLong("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", str);
        }


        /// <summary>
        /// Determines whether a given string is valid Base36.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <returns><c>true</c> if the string is Base36. Otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsBase36(string str) {
            return IsBaseN("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", str);
        }
        #endregion

		#region Base31
		/// <summary>
		/// Converts a base-10 number to a Base31 string.
		/// </summary>
		/// <param name="value">The number to convert.</param>
		/// <returns>A Base31 string.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ToBase31(long value) {
			// 31 symbols that leave out I, L, O, 0 and 1. Digit value 0 is 'A', so 100 = 3*31+7
			// gives "DH".
			return ToBaseN("ABCDEFGHJKMNPQRSTUVWXYZ23456789", value);
		}
		
		/// <summary>
		/// Converts a Base31 string to a base-10 number.
		/// </summary>
		/// <param name="str">The Base31 string to convert.</param>
		/// <returns>A base-10 number.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Base31ToInt(string str) {
			return (int)BaseNToLong("ABCDEFGHJKMNPQRSTUVWXYZ23456789", str);
		}

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static long Base31ToLong(string str) {
            return BaseNToLong("ABCDEFGHJKMNPQRSTUVWXYZ23456789", str);
        }


        /// <summary>
        /// Determines whether a given string is valid Base31.
        /// </summary>
        /// <param name="str">The string to check.</param>
        /// <returns><c>true</c> if the string is Base31. Otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsBase31(string str) {
            return IsBaseN("ABCDEFGHJKMNPQRSTUVWXYZ23456789", str);
        }
		#endregion


		#region Core


        /// <summary>
        /// Converts a base-10 number to a baseN string.
        /// </summary>
        /// <param name="symbols">The symbols used in the baseN number.</param>
        /// <param name="value">The number to convert.</param>
        /// <returns>A baseN string.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static string ToBaseN(string symbols, long value) {

			// Negative values have no encoding here and yield null rather than a string.
			if (value < 0)
				return null;
			// Zero would skip the loop and give an empty string, so it returns the alphabet's
			// first symbol instead ("0" for Base36, "A" for Base31).
			if (value == 0)
				return symbols.Substring(0, 1);

			long targetBase = symbols.Length;
			List<char> chars = new List<char>();

			// Digits come out least significant first. For example, 71 in base 36 gives 35 ('Z'),
			// then 1 ('1').
			while (value != 0) {
				chars.Add(symbols[(int)(value % targetBase)]);
				value /= targetBase;
			}

			// Reversal puts the most significant digit first, so 71 becomes "1Z".
			chars.Reverse();
			return new string(chars.ToArray());
		}

        /// <summary>
        /// Converts a baseN string to a base-10 number.
        /// </summary>
        /// <param name="symbols">The symbols used in the baseN string.</param>
        /// <param name="str">The string to convert..</param>
        /// <returns>A base-10 number.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static long BaseNToLong(string symbols, string str) {
			// Upper-casing lets lower-case input decode, since both alphabets hold only upper-case
			// letters.
			str = str.ToUpper();
			long sourceBase = symbols.Length;
			long sum = 0;

			for (int i=0; i<str.Length; i++) {
				// Shift before adding, so "1Z" gives (0*36+1)*36+35 = 71. An empty string gives 0.
				sum *= sourceBase;
				int index = symbols.IndexOf(str[i]);
				// Any character outside the alphabet throws, so callers that cannot handle an
				// exception should check with IsBaseN first.
				if (index == -1)
					throw new Exception(string.Format("Input is not Base{0} encoded: {1}", sourceBase, str));
				sum+= index;
			}

			return sum;
		}

        /// <summary>
        /// Checks if a string only includes characters in any string of symbols.
        /// </summary>
        /// <param name="symbols">The string of characters to check.</param>
        /// <param name="str">The string to check.</param>
        /// <returns><c>true</c> if the string only contains symbols; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsBaseN(string symbols, string str) {
            // Uses the same upper-casing as decoding, so validity matches what BaseNToLong
            // accepts.
            str = str.ToUpper();
            for (int i = 0; i < str.Length; i++) {
                var index = symbols.IndexOf(str[i]);
                if (index == -1) {
                    return false;
                }
            }
            // An empty string counts as valid and decodes to 0.
            return true;
        }


        #endregion
    }
}
