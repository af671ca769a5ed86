/*
 * Builds wrapper objects from a Type known only at runtime. Each wrapper calls a typed delegate
 * with one argument passed as object and cast to that Type. The wrappers come back through
 * interfaces whose signatures use only the caller's compile-time types. MakeGenericType throws
 * when argType breaks a class constraint of the target class.
 */
namespace Melvezo {
  using System;
  using System.Runtime.CompilerServices;

  public class ArgCastedFuncCreator {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IArgCastedFunc<TRet> Create<TRet>(Type argType) => Activator.CreateInstance(typeof(ArgCastedFunc<,>).MakeGenericType(argType, typeof(TRet))) as IArgCastedFunc<TRet>;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IFrontArgCastedFunc<TArg1, TRet> CreateFrontCasted<TArg1, TRet>(Type argType) => Activator.CreateInstance(typeof(FrontArgCastedFunc<,,>).MakeGenericType(argType, typeof(TArg1), typeof(TRet))) as IFrontArgCastedFunc<TArg1, TRet>;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IFrontArgCastedFunc<TArg1, TArg2, TRet> CreateFrontCasted<TArg1, TArg2, TRet>(Type argType) => Activator.CreateInstance(typeof(FrontArgCastedFunc<,,,>).MakeGenericType(argType, typeof(TArg1), typeof(TArg2), typeof(TRet))) as IFrontArgCastedFunc<TArg1, TArg2, TRet>;
    /// <summary>
    /// The cast type goes last in the generic list here. For example, CreateRearCasted&lt;int,
    /// bool&gt;(typeof(string)) yields RearArgCastedFunc&lt;int, bool, string&gt;, which wraps
    /// Func&lt;int, string, bool&gt;.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IRearArgCastedFunc<TArg1, TRet> CreateRearCasted<TArg1, TRet>(Type argType) => Activator.CreateInstance(typeof(RearArgCastedFunc<,,>).MakeGenericType(typeof(TArg1), typeof(TRet), argType)) as IRearArgCastedFunc<TArg1, TRet>;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IRearArgCastedFunc<TArg1, TArg2, TRet> CreateRearCasted<TArg1, TArg2, TRet>(Type argType) => Activator.CreateInstance(typeof(RearArgCastedFunc<,,,>).MakeGenericType(typeof(TArg1), typeof(TArg2), typeof(TRet), argType)) as IRearArgCastedFunc<TArg1, TArg2, TRet>;
  }
}
