/*
 * Wraps an IdKey in a reference type so a key can be passed as an object or be null. Equality and
 * hashing follow the wrapped key's value, not object identity, so two separate instances holding
 * the same key are equal and hash alike.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class IdKeyRef
	{
		public readonly IdKey Value;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IdKeyRef(IdKey value)
		{
			Value = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return Value.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Equals(object rhs)
		{
			// The `as` cast makes any non-IdKeyRef argument, including a boxed IdKey, compare
			// unequal.
			IdKeyRef rhsRef = rhs as IdKeyRef;
			if (rhsRef == null)
				return false;

			return Value == rhsRef.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Equals(IdKeyRef rhs)
		{
			if (rhs == null)
				return false;

			return Value == rhs.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator ==(IdKeyRef lhs, IdKeyRef rhs)
		{
			// Two nulls are equal, and a null against a non-null is unequal. Value is read only
			// when both sides exist, so the operator never dereferences null.
			if (ReferenceEquals(lhs, null))
			{
				if (ReferenceEquals(rhs, null))
					return true;

				return false;
			}

			if (ReferenceEquals(rhs, null))
				return false;

			return lhs.Value == rhs.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool operator !=(IdKeyRef lhs, IdKeyRef rhs)
		{
			if (ReferenceEquals(lhs, null))
			{
				if (ReferenceEquals(rhs, null))
					return false;

				return true;
			}

			if (ReferenceEquals(rhs, null))
				return true;

			return lhs.Value != rhs.Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static explicit operator long(IdKeyRef lhs)
		{
			// There is no null check here, so casting a null reference throws a
			// NullReferenceException.
			return (long)lhs.Value;
		}
	}
}
