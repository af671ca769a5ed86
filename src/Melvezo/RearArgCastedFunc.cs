/*
 * Works like the front-cast wrapper, except the argument passed as object is the delegate's last
 * parameter. Invoke casts it to T with as, so an object of another type arrives as null. T is
 * listed last among the type parameters, after TRet, in the order CreateRearCasted supplies. The
 * explicit IArgCastedActionBase members only forward to the base class.
 */
namespace Melvezo {
  using System;
  using System.Runtime.CompilerServices;

  public class RearArgCastedFunc<TArg1, TRet, T> : ArgCastedFuncBase<Func<TArg1, T, TRet>>, IRearArgCastedFunc<TArg1, TRet>, IArgCastedActionBase where T: class {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TRet Invoke(TArg1 arg1, object argToCast) => this.Func(arg1, argToCast as T);

    System.Type IArgCastedActionBase.DelegateType {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get => this.DelegateType;
    }

    bool IArgCastedActionBase.IsSetuped {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get => this.IsSetuped;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IArgCastedActionBase.Setup(object method) => this.Setup(method);
  }

  /// <summary>
  /// Same as the one-argument form but with a second leading typed argument, so the cast value is
  /// the third delegate parameter.
  /// </summary>
  public class RearArgCastedFunc<TArg1, TArg2, TRet, T> : ArgCastedFuncBase<Func<TArg1, TArg2, T, TRet>>, IRearArgCastedFunc<TArg1, TArg2, TRet>, IArgCastedActionBase where T: class{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TRet Invoke(TArg1 arg1, TArg2 arg2, object argToCast) => this.Func(arg1, arg2, argToCast as T);

    System.Type IArgCastedActionBase.DelegateType {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get => this.DelegateType;
    }

    bool IArgCastedActionBase.IsSetuped {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get => this.IsSetuped;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IArgCastedActionBase.Setup(object method) => this.Setup(method);
  }
}
