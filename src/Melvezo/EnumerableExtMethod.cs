/*
 * LINQ-style helpers over sequences: type-filtered selection, joining items into one string,
 * per-item string conversion, and a union whose duplicates are decided by a comparer built from a
 * key selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Melvezo
{
public static class EnumerableExtMethod
{
[MethodImpl(MethodImplOptions.NoInlining)]
public static IEnumerable<TTarget> SelectCastable<TTarget>(this IEnumerable source) where TTarget : class
{
foreach (var item in source)
{
// Items of other types and null items are skipped; the iterator is lazy, so source is read only
// when the result is enumerated.
var cast = item as TTarget;
if (cast != null) yield return cast;
}
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static string DumpString<T>(this IEnumerable<T> enumerable, string separator = ", ")
{
var sb = new StringBuilder();
var isFirst = true;
foreach (var item in enumerable)
{
// The separator goes only between items, so { 1, 2, 3 } gives "1, 2, 3" and an empty sequence
// gives an empty string.
if (isFirst) isFirst = false; else sb.Append(separator);
sb.Append(item);
}
return sb.ToString();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static IEnumerable<string> EachToString<T>(this IEnumerable<T> enumerable)
{
foreach (var item in enumerable) yield return item.ToString();
}
[MethodImpl(MethodImplOptions.NoInlining)]
static public IEnumerable<TSource> UnionWithSelector<TSource, TKey>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TKey> selector)
{
// Deferred like Union itself, so nothing is compared until the result is enumerated.
return first.Union(second, PartEqualityComparer.Create(selector));
}

} // class EnumerableExtMethod
} // namespace Melvezo
