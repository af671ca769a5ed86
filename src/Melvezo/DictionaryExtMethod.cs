/*
 * Extension helpers over IDictionary for lookups with a fallback, insert-if-missing,
 * add-or-overwrite, key renaming, bulk removal and a text dump. Each works only through the
 * interface, so any IDictionary implementation is accepted.
 */
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
namespace Melvezo {
public static class DictionaryExtMethod
{
  
[MethodImpl(MethodImplOptions.NoInlining)]
public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
{
// When the key is missing, TryGetValue leaves result at default(TValue), and that is what is
// returned.
dict.TryGetValue(key, out TValue result);
return result;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
{
if (dict.TryGetValue(key, out TValue result)) return result;
return defaultValue;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static TValue GetOrNew<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
{
if (dict.TryGetValue(key, out TValue result)) return result;
// The new instance is stored before it is returned, so later calls for the same key get this same
// object back.
result = new TValue();
dict.Add(key, result);
return result;
}

// false : Key already exists Add fail
[MethodImpl(MethodImplOptions.NoInlining)]
public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
{
// An existing value is left untouched; the method checks and then adds, so the dictionary is
// looked up twice.
if (dict.ContainsKey(key)) return false;
dict.Add(key, value);
return true;
}

// false : Key alread exists, value exchanged
// true  : Key not exists, new Key/Value phair added
[MethodImpl(MethodImplOptions.NoInlining)]
public static bool AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
{
if (!dict.ContainsKey(key))
{
dict.Add(key, value);
return true;	// Key added
}
dict[key] = value;
return false;	// Key vaule exchanged
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool Rename<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TKey newKey)
{
// Fails without changing anything when key is missing or newKey is taken. Because newKey equal to
// key counts as taken, renaming a key to itself returns false.
if (!dict.TryGetValue(key, out TValue value)) return false;
if (dict.ContainsKey(newKey)) return false;
// Removing before adding leaves exactly one entry holding the value.
dict.Remove(key);
dict.Add(newKey, value); 
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool Removes<TKey, TValue>(this IDictionary<TKey, TValue> dict, IEnumerable<TKey> targets)
{
bool result = true;
// &= does not short-circuit, so every key is still removed after a miss. The result is false if
// any key was absent, and true for an empty targets.
foreach (var key in targets) result &= dict.Remove(key);
return result;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static string Dump<TKey, TValue>(this IDictionary<TKey, TValue> dict)
{
StringBuilder sb = new StringBuilder();
sb.AppendLine($"Dictionary<{typeof(TKey).Name}, {typeof(TValue).Name}> : {dict.Count}");
foreach (var kv in dict)
{
sb.Append(' ');
sb.Append(kv.Key.ToString());
sb.Append(" / ");
// Null values print as the text null, while keys are formatted with ToString.
if (kv.Value == null) sb.AppendLine("null");
else sb.AppendLine(kv.Value.ToString());
}
return sb.ToString();
}
}
}
