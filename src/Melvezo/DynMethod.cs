/*
 * Wraps a MethodInfo, looked up by name on a compile-time type, so it can be called late-bound
 * with boxed arguments.
 */
namespace Melvezo {
  using System;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  public class DynMethod {
    public const BindingFlags DEFAULT_BIND = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public MethodInfo Method;
    public BindingFlags Flags;

    /// <summary>
    /// Returns null only when GetMethod throws, for instance on an ambiguous overloaded name. A
    /// name that matches nothing still returns an object, but its Method is null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DynMethod Create<T>(string name, BindingFlags flags = DynMethod.DEFAULT_BIND) {
      DynMethod dynMethod = new DynMethod();
      dynMethod.Flags = flags;
      try {
        dynMethod.Method = typeof (T).GetMethod(name, flags);
      }
      catch (Exception) {
        return null;
      }
      return dynMethod;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Invoke(object obj, object[] parameters) => this.Method.Invoke(obj, parameters);

    /// <summary>
    /// The typed overloads only pack their arguments into an object array. MethodInfo.Invoke
    /// ignores obj when the method is static.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Invoke<T1>(object obj, T1 arg1) => this.Method.Invoke(obj, new object[1]
    {
      arg1
    });

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Invoke<T1, T2>(object obj, T1 arg1, T2 arg2) => this.Method.Invoke(obj, new object[2]
    {
      arg1,
      arg2
    });
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Invoke<T1, T2, T3>(object obj, T1 arg1, T2 arg2, T3 arg3) => this.Method.Invoke(obj, new object[3]
    {
      arg1,
      arg2,
      arg3
    });
  }
}
