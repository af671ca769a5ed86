/*
 * Calls a stored Func whose first parameter has a class type T, taking that argument as object and
 * casting it with as. An argument of another type reaches the delegate as null rather than
 * throwing. The explicit interface members forward to the base class.
 */
namespace Melvezo {
  using System;
  using System.Runtime.CompilerServices;

  public class FrontArgCastedFunc<T, TArg1, TArg2, TRet> : ArgCastedFuncBase<Func<T, TArg1, TArg2, TRet>>, IFrontArgCastedFunc<TArg1, TArg2, TRet>, IArgCastedActionBase where T: class {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TRet Invoke(object argToCast, TArg1 arg1, TArg2 arg2) => this.Func(argToCast as T, arg1, arg2);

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
