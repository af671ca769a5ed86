/*
 * Builds equality comparers that treat two sources as equal when a projected part of each is
 * equal, for use with hash-based collections and LINQ set operators. The static Create overloads
 * exist only so the generic arguments can be inferred; each one constructs the same comparer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public static class PartEqualityComparer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PartEqualityComparer<TSource, TPart> Create<TSource, TPart>(Func<TSource, TPart> func)
        {
            return new PartEqualityComparer<TSource, TPart>(func);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PartEqualityComparer<TSource, TPart> Create<TSource, TPart>(TSource hint, Func<TSource, TPart> func)
        {
            // hint is never read. It exists so that TSource can be inferred from a value, such as
            // one of an anonymous type.
            return new PartEqualityComparer<TSource, TPart>(func);
        }
    }

    public static class PartEqualityComparer<TSource>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PartEqualityComparer<TSource, TPart> Create<TPart>(Func<TSource, TPart> func)
        {
            return new PartEqualityComparer<TSource, TPart>(func);
        }
    }

    public class PartEqualityComparer<TSource, TPart> : IEqualityComparer<TSource>
    {
        private readonly Func<TSource, TPart> func;
        private readonly IEqualityComparer<TPart> comparer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartEqualityComparer(Func<TSource, TPart> func_, IEqualityComparer<TPart> comparer_ = null)
        {
            if (func_ is null)
                throw new ArgumentNullException(nameof(func_));
            // A null comparer falls back to the default equality comparer for TPart.
            comparer = comparer_ ?? EqualityComparer<TPart>.Default;
            func = func_;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(TSource l, TSource r)
        {
            if (l is null && r is null) return true;
            // Two nulls are equal and a single null is unequal, so func is never called with null
            // here.
            if (l is null || r is null) return false;
            return comparer.Equals(func(l), func(r));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(TSource source)
        {
            // A null source throws here instead of being hashed, unlike Equals, which accepts
            // nulls.
            if (source is null)
                throw new ArgumentNullException(nameof(source));
            return comparer.GetHashCode(func(source));
        }
    }
}
