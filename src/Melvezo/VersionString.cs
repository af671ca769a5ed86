/*
 * Splits a version string into text parts plus a parallel list of integers, then compares either
 * by part text or by part number. Parse must run before any comparison. Equality, hashing and
 * every comparison operator use the numeric form, while ToString and the implicit string
 * conversion rejoin the text parts with dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvezo
{
	// python의 LooseVersion과 유사한 역할의 클래스
    public class VersionString
    {
        public List<string> Parts;
        public int PartCount => Parts.Count;

		bool isNumberOnly = false;
		public bool IsNumberOnly => isNumberOnly;
		public List<int> Numbers = new List<int>();
		public bool Parse(string str)
		{
			Reset();
			if (str.IsNullOrEmpty())
			{
				return false;
			}

			// Empty segments are dropped, so consecutive separators do not create parts.
			Parts = str.Split(Separator.DOT_SEPARATORS, StringSplitOptions.RemoveEmptyEntries).ToList();
			
			// 숫자만 구성되어 있는지?
			isNumberOnly = true;
			// Numbers is sized to Parts first, so a part that fails to parse keeps 0 and indices
			// stay aligned with Parts.
			Numbers.Fill(Parts.Count);
			for (int i = 0; i < Parts.Count; ++i)
			{
				if (!StringConv.TryParse(Parts[i], out int number))
				{
					isNumberOnly = false;
				}
				else
				{
					Numbers[i] = number;
				}
			}
			
			// Succeeds even when some parts are not numbers; IsNumberOnly reports that.
			return true;
		}

		public string GetPartString(int index)
		{
			return Parts[index];
		}

		public bool StringEquals(VersionString rhs)
		{
			if (Parts.Count != rhs.Parts.Count)
			{
				return false;
			}
			
			for (int i = 0; i < Parts.Count; ++i)
			{
				if (Parts[i] != rhs.Parts[i])
				{
					return false;
				}
			}
			
			return true;
		}
		public int StringCompare(VersionString rhs)
		{
			return StringCompare(this, rhs);
		}

		// returns "this - rhs"
		public static int StringCompare(VersionString lhs, VersionString rhs)
		{
			// A null argument ranks below any instance, and two nulls compare equal.
			if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
			{
				if (object.ReferenceEquals(lhs, null) && object.ReferenceEquals(rhs, null))
				{
					return 0;
				}
				return object.ReferenceEquals(lhs, null) ? -1 : 1;
			}

			// Uses culture-sensitive string CompareTo, not numeric order, so "10" ranks below "9".
			// When all shared parts match, the shorter version is smaller: "1.2" < "1.2.0".
			// Results are signed values, not only -1 and 1.
			for (int i = 0; i < lhs.Parts.Count; ++i)
			{
				// rhs 가 더 짧다면,
				if (rhs.Parts.Count <= i)
				{
					return 1;
				}

				// 세부 차이 발생?
				var comparison = lhs.Parts[i].CompareTo(rhs.Parts[i]);
				if (comparison != 0)
				{
					return comparison;
				}
			}

			return (lhs.Parts.Count == rhs.Parts.Count) ? 0 : -1;
		}

		public int GetPartNumber(int index)
		{
			return Numbers[index];
		}
		public bool NumberEquals(VersionString rhs)
		{
			if (Parts.Count != rhs.Parts.Count)
			{
				return false;
			}
			
			for (int i = 0; i < Parts.Count; ++i)
			{
				if (Numbers[i] != rhs.Numbers[i])
				{
					return false;
				}
			}
			
			return true;
		}
		public int NumberCompare(VersionString rhs)
		{
			return NumberCompare(this, rhs);
		}

		// returns "this - rhs"
		public static int NumberCompare(VersionString lhs, VersionString rhs)
		{
			if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(rhs, null))
			{
				if (object.ReferenceEquals(lhs, null) && object.ReferenceEquals(rhs, null))
				{
					return 0;
				}
				return object.ReferenceEquals(lhs, null) ? -1 : 1;
			}

			for (int i = 0; i < lhs.Parts.Count; ++i)
			{
				// rhs 가 더 짧다면,
				if (rhs.Parts.Count <= i)
				{
					return 1;
				}

				// 세부 차이 발생?
				var comparison = lhs.Numbers[i].CompareTo(rhs.Numbers[i]);
				if (comparison != 0)
				{
					return comparison;
				}
			}

			return (lhs.Parts.Count == rhs.Parts.Count) ? 0 : -1;
		}

        public override string ToString()
        {
            return Parts.DumpString(".");
        }

		#region EqualityComparer
		public override bool Equals(object rhs)
		{
			VersionString lhs = rhs as VersionString;
			if (lhs == null)
			{
				return false;
			}
			return Equals(lhs);
		}
		public bool Equals(VersionString rhs)
		{
			return NumberEquals(rhs);
		}
		/// <summary>
		/// XOR of the part numbers; versions equal under NumberEquals share Numbers, so their
		/// hashes match.
		/// </summary>
		public override int GetHashCode()
		{
			return Numbers.Aggregate(0, (current, number) => current ^ number.GetHashCode());
		}

		/// <summary>
		/// Null goes through NumberCompare, so v == null holds only when v is null.
		/// </summary>
		public static bool operator ==(VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) == 0; }
		public static bool operator !=(VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) != 0; }
		public static bool operator < (VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) <  0; }
		public static bool operator > (VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) >  0; }
		public static bool operator <=(VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) <= 0; }
		public static bool operator >=(VersionString lhs, VersionString rhs) { return NumberCompare(lhs, rhs) >= 0; }
		#endregion
		#region Type Conversion
		public static implicit operator string(VersionString lhs) { return lhs.ToString(); }
		#endregion

		private void Reset()
		{
			isNumberOnly = false;
			Parts.Clear();
			Numbers.Clear();
		}
	}
}
