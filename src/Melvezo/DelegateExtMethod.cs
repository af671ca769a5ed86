/*
 * Adds null-tolerant invoke and inspection helpers for delegates, and helpers that rebuild,
 * combine and remove delegates across different delegate types with matching signatures.
 * DelegateEx.Convert is the core: it re-creates each entry of a multicast invocation list as a
 * delegate of the target type. Combine and Remove call it when their two operands differ in
 * runtime type. GetGenericDelegateType maps a method's signature to a matching Action or Func
 * type, which can then serve as the target type for Convert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvezo
{
public static class DelegateExtMethod
{
[MethodImpl(MethodImplOptions.NoInlining)]
public static void Fire(this Action act)
{
// Invoking a null delegate would throw, so firing an event with no subscribers simply does
// nothing.
if (act != null) act();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Fire<T1>(this Action<T1> act, T1 arg1)
{
if (act != null) act(arg1);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Fire<T1, T2>(this Action<T1, T2> act, T1 arg1, T2 arg2)
{
if (act != null) act(arg1, arg2);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static void Fire<T1, T2, T3>(this Action<T1, T2, T3> act, T1 arg1, T2 arg2, T3 arg3)
{
if (act != null) act(arg1, arg2, arg3);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static int Count(this Delegate d)
{
// Counts the entries of the invocation list, so after a = f; a += g the result is 2, and null
// yields 0 instead of throwing.
return d != null ? d.GetInvocationList().Length : 0;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static string DumpString(this Delegate d)
{
var sb = new StringBuilder();
var inv = d.GetInvocationList();
for (var i = 0; i < inv.Length; ++i)
{
// Writes one line per subscriber, prefixed with its zero-based position in the invocation list.
sb.AppendFormat("{0}: {1}\n", i, inv[i].Method.DumpString());
}
return sb.ToString();
}

} // class DelegateExtMethod


public class DelegateEx
{
[MethodImpl(MethodImplOptions.NoInlining)]
public static T Convert<T>(object o)
{
return (T)DelegateEx.Convert(typeof(T), o);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static object Convert(Type t, object o)
{
// A null source stays null, and an instance that is already of type t is returned as is without
// being rebuilt.
if (o == null)
return null;
if (o.GetType() == t)
return o;

Delegate newDelegate = null;
// Throws InvalidCastException when o is not a delegate.
Delegate originalDelegate = (Delegate)o;
foreach (var sub in originalDelegate.GetInvocationList())
{
var newSub = Delegate.CreateDelegate(t, sub.Target, sub.Method, false);
newDelegate = newDelegate != null
? Delegate.Combine(newDelegate, newSub)
: newSub;
}

return newDelegate;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static Type GetGenericDelegateType(MethodInfo mi)
{
var parameters = mi.GetParameters();
// Only zero to four parameters are mapped, matching the Action and Func arities handled below;
// more parameters yield null, as does any out parameter.
if (4 < parameters.Length) return null;  // Not found for parameter count
if (parameters.Any(p => p.IsOut)) return null;	// out not supported

var returnType = mi.ReturnType;
if (returnType == typeof(void))
{
var paramCount = parameters.Length;
switch (paramCount)
{
case 0: return typeof(Action);
case 1: return typeof(Action<>).MakeGenericType(parameters[0].ParameterType);
case 2: return typeof(Action<,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType);
case 3: return typeof(Action<,,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType);
case 4: return typeof(Action<,,,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType, parameters[3].ParameterType);
}
}
else
{
var paramCount = parameters.Length;
switch (paramCount)
{
case 0: return typeof(Func<>).MakeGenericType(returnType);
// Func takes the return type as its last type argument, so int M(string) maps to Func<string,
// int>.
case 1: return typeof(Func<,>).MakeGenericType(parameters[0].ParameterType, returnType);
case 2: return typeof(Func<,,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType, returnType);
case 3: return typeof(Func<,,,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType, returnType);
case 4: return typeof(Func<,,,,>).MakeGenericType(parameters[0].ParameterType, parameters[1].ParameterType, parameters[2].ParameterType, parameters[3].ParameterType, returnType);
}
}
throw new Exception("Unreachable");
}
[MethodImpl(MethodImplOptions.NoInlining)]
public static Delegate Combine(object a, object b)
{
Type t1 = a.GetType();
Type t2 = b.GetType();
if (t1 == t2)
return Delegate.Combine((Delegate)a, (Delegate)b);
// Differing types, such as a custom delegate and an Action with the same signature, are bridged by
// converting b to a's type. If nothing in b binds, null is returned rather than a.
object o = Convert(t1, b);
if (o != null)
{
return Delegate.Combine((Delegate)a, (Delegate)o);
}
return null;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static Delegate Remove(object a, object b)
{
Type t1 = a.GetType();

Type t2 = b.GetType();
if (t1 == t2)
return Delegate.Remove((Delegate)a, (Delegate)b);
// Delegate.Remove only matches delegates of the same type, so b is first rebuilt as a's type to
// find a subscription added under another delegate type.
object o = Convert(t1, b);
if (o != null)
{
return Delegate.Remove((Delegate)a, (Delegate)o);
}
return null;
}
} // class DelegateEx

} // namespace Melvezo
