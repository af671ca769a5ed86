/*
 * Provides string extensions for parsing booleans and numbers with fallback defaults, counting
 * lines and line widths, quoting, and cutting substrings by index or separator. Several methods
 * build on one another: the char overload of Slice finds a position and hands it to the index
 * overload, and the SliceWithTrim overloads trim whatever Slice produced. UndecorateQuote relies
 * on IsQuoted, ExtractSurrounded relies on Mid, and LineDecorate relies on IsNullOrEmpty. Every
 * method returns a new value and leaves the input string unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using JetBrains.Annotations;

namespace Melvezo
{
    public static class StringExtMethod
    {
        /// <summary>
        /// The annotation tells JetBrains static analysis that a null argument yields true, so a
        /// false result implies the string is not null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ContractAnnotation("str:null => true")]
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBoolString(this string str)
        {
            return str.IsBoolTrueString() || str.IsBoolFalseString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBoolTrueString(this string str)
        {
            // Accepts only these exact spellings ("True", "true" and "TRUE"), so mixed case such
            // as "tRUE" is rejected; IsBoolFalseString works the same way for false.
            return str == bool.TrueString || str == "true" || str == "TRUE";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBoolFalseString(this string str)
        {
            return str == bool.FalseString || str == "false" || str == "FALSE";
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IgnoreCaseEqual(this string lhs, string rhs)
        {
            return string.Equals(lhs, rhs, StringComparison.OrdinalIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int IgnoreCaseCompare(this string lhs, string rhs)
        {
            return string.Compare(lhs, rhs, StringComparison.OrdinalIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int LineCount(this string str)
        {
            // Starts at 1 and counts only '\n' as a break, so an empty string has one line and
            // "a\nb\n" has three.
            int result = 1;

            for(int i = 0; i < str.Length; i++)
            {
                if(str[i] == '\n')
                {
                    result++;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int MaxLineCharacterCount(this string str)
        {
            int result = 0;
            int current = 0;
            for(int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // Carriage returns add no width, so "ab\r\ncd" reports 2 for both lines.
                if(c == '\r')
                {
                    // \r 은 체크하지 않음
                }
                else if(c == '\n')
                {
                    if(result < current)
                        result = current;
                    current = 0;    // count again
                }
                else
                {
                    current++;
                }
            }
            // The last line has no closing '\n' and is compared only here; "ab\ncdef" gives 4.
            return Math.Max(result, current);
        }

        // ToBool
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ToBool(this string text, bool defaultValue)
        {
            // true, false, True, False, TRUE, FALSE
            if(bool.TryParse(text, out bool result))
                return result;
            // Returned for null, empty or any text that bool.TryParse rejects.
            return defaultValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsBoolFormat(this string text)
        {
            // Accepts whatever bool.TryParse accepts, which is case-insensitive and allows
            // surrounding whitespace, so it is looser than IsBoolString.
            return bool.TryParse(text, out bool result);
        }

        // ToInt
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ToInt(this string text, int defaultValue = 0)
        {
            // Parsing uses the current culture, and text that overflows int, such as "3000000000",
            // fails and yields defaultValue.
            if(int.TryParse(text, out int result))
                return result;
            return defaultValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsIntFormat(this string text)
        {
            return int.TryParse(text, out int result);
        }

        // ToLong
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long ToLong(this string text, long defaultValue = 0L)
        {
            if(long.TryParse(text, out long result))
                return result;
            return defaultValue;
        }

        // ToFloat
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float ToFloat(this string text, float defaultValue = 0f)
        {
            if(float.TryParse(text, out float result))
                return result;
            return defaultValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFloatFormat(this string text)
        {
            return float.TryParse(text, out float result);
        }

        // ToDouble
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ToDouble(this string text, double defaultValue)
        {
            if(double.TryParse(text, out double result))
                return result;
            return defaultValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDoubleFormat(this string text)
        {
            return double.TryParse(text, out double result);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatString(this string format, params object[] args)
        {
            // string.Format throws FormatException when a placeholder refers to an argument that
            // was not passed.
            return string.Format(format, args);
        }

        // .... ellipsis shortening
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EllipsisReduce(this string str, int limitLength)
        {
            // A string that already fits is returned as is, with no dots added.
            if(str.Length <= limitLength)
            {
                return str;
            }
            // Keeps limitLength - 3 characters plus "...", so a limit of 10 on a 15-character
            // string gives 7 characters and the dots, 10 in total; a limit below 3 on a longer
            // string makes Substring throw.
            return str.Substring(0, limitLength - 3) + "...";
        }
        
        // "...."        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecorateQuote(this string str, char q = '"')
        {
            // Wraps the text without escaping, so any quote characters inside str stay as they
            // are.
            return q + str + q;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsQuoted(this string str, char q)
        {
            // A single character is never treated as quoted, so a lone quote mark stays unchanged
            // in UndecorateQuote.
            if(str.Length < 2)
                return false;
            return (str[0] == q && str[str.Length - 1] == q);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UndecorateQuote(this string str, char q)
        {
            return (!IsQuoted(str, q)) ? str : str.Substring(1, str.Length - 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UndecorateQuote(this string str)
        {
            // Strips one pair of either double or single quotes, but both ends must be the same
            // mark, so text opening with ' and closing with " is returned unchanged.
            return (!IsQuoted(str, '"') && !IsQuoted(str, '\'')) ? str : str.Substring(1, str.Length - 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Truncate(this string str, int length)
        {
            return (str.Length > length) ? str.Substring(0, length) : str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FromLeft(this string str, int length)
        {
            return (str.Length >= length) ? str.Substring(0, length) : str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FromRight(this string str, int length)
        {
            // Takes the last length characters, so "abcdef".FromRight(2) is "ef"; a string shorter
            // than length is returned whole.
            return (str.Length >= length) ? str.Substring(str.Length - length, length) : str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Mid(this string str, int fromIndex, int toIndex)
        {
            // fromIndex is inclusive and toIndex is exclusive; a start past the end yields an
            // empty string, and an end past the end is clamped, so "abcdef".Mid(2, 10) is "cdef".
            if(str.Length < fromIndex + 1)
            {
                return string.Empty;
            }
            else if(str.Length < toIndex)
            {
                return str.Substring(fromIndex, str.Length - fromIndex);
            }
            else
            {
                return str.Substring(fromIndex, toIndex - fromIndex);
            }
        }

        // 뺴기
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SubstringByIndex(this string str, int startIndex, int endIndex)
        {
            // Uses the same half-open range as Mid but with no clamping, so indices out of range
            // make Substring throw.
            return str.Substring(startIndex, endIndex - startIndex);
        }

        // str.Split(char separator, StringSplitOptions.None); 기능 존재
        // Slice( , out, out)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Slice(this string str, int pos, out string forepart, out string backpart)
        {
            // pos is the index of a separator character, which is dropped: "key=val" with pos 3
            // gives "key" and "val". A pos at or past the end returns false and puts the whole
            // string in forepart.
            if(str.Length < pos + 1)
            {
                forepart = str;
                backpart = string.Empty;
                return false;
            }

            forepart = str.Substring(0, pos);
            // A separator in the last position leaves backpart empty, so "key=" with pos 3 gives
            // "key" and "".
            if(pos + 2 > str.Length)
            {
                backpart = string.Empty;
            }
            else
            {
                backpart = str.Substring(pos + 1);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Slice(this string str, char c, out string forepart, out string backpart)
        {
            forepart = string.Empty;
            backpart = string.Empty;

            // Splits at the first occurrence only, so "a=b=c" gives "a" and "b=c"; with no
            // separator, forepart holds the whole string and the method returns false.
            int pos = str.IndexOf(c);
            if(pos == -1)
            {
                forepart = str;
                return false;
            }
            return Slice(str, pos, out forepart, out backpart);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SliceWithTrim(this string str, int pos, out string forepart, out string backpart)
        {
            // Trims only on success; on failure, forepart keeps the untrimmed value that Slice put
            // there.
            if(Slice(str, pos, out forepart, out backpart))
            {
                forepart = forepart.Trim();
                backpart = backpart.Trim();
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SliceWithTrim(this string str, char c, out string forepart, out string backpart)
        {
            if(Slice(str, c, out forepart, out backpart))
            {
                forepart = forepart.Trim();
                backpart = backpart.Trim();
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractSurrounded(this string str, char c)
        {
            int beginPos = str.IndexOf(c);
            if(beginPos == -1)
                return string.Empty;
            // Takes the text between the first and last occurrence of c, so "'a'b'" gives "a'b"; a
            // single occurrence gives an empty string.
            int endPos = str.LastIndexOf(c);
            if(endPos <= beginPos)
                return string.Empty;

            return str.Mid(beginPos + 1, endPos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemovePrefix(this string str, string prefix)
        {
            if(str.StartsWith(prefix))
            {
                // Removes only one leading occurrence, so "aab".RemovePrefix("a") gives "ab";
                // RemoveSuffix does the same at the end.
                return str.Substring(prefix.Length);
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveSuffix(this string str, string suffix)
        {
            if(str.EndsWith(suffix))
            {
                return str.Substring(0, str.Length - suffix.Length);
            }
            return str;
        }

        // -------------------------------------------------------------------------------------
        // ex)
        // str.LineDecorate('-', 10, 4);
        // "----내용----"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LineDecorate(this string str, char c, int count, int forePartLength = 4)
        {
            // Null or empty text yields count fill characters and nothing else.
            if(str.IsNullOrEmpty())
            {
                return new StringBuilder().Append(c, count).ToString();
            }

            int originalLength = str.Length;
            // count is the total target width, and text already that wide or wider is returned
            // unpadded and never truncated.
            if(count <= originalLength)
            {
                return str;
            }

            // When there is no room for the full forePartLength, all padding goes in front: "abc"
            // with count 5 and forePartLength 4 gives "--abc".
            if(count <= forePartLength + originalLength)
            {
                return new StringBuilder().Append(c, count - originalLength).Append(str).ToString();
            }

            // Otherwise, forePartLength characters go before the text and the rest after it: "abc"
            // with count 10 and forePartLength 4 gives "----abc---".
            return new StringBuilder().Append(c, forePartLength).Append(str).Append(c, count - originalLength - forePartLength).ToString();
        }
    }
}
