/*
 * Mirrors the action wrappers for delegates that return a value. Setup stores a Func, and Invoke
 * converts the object argument with an as cast, calls the Func and returns its TRet result.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    // TRet(ArgType argType); 의 형태에 객체를 캐스팅하여 Invoke
    public abstract class ArgCastedFuncBase<T> where T : class
    {
        protected T Func;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ArgCastedFuncBase() { }

        public Type DelegateType { [MethodImpl(MethodImplOptions.NoInlining)] get => typeof(T); }
        public bool IsSetuped { [MethodImpl(MethodImplOptions.NoInlining)] get => Func is not null; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(object obj)
        {
            // An object of another delegate type throws InvalidCastException. A null object is
            // accepted and leaves IsSetuped false.
            Func = (T)obj;
        }
    }

    public class ArgCastedFunc<T, TRet> : ArgCastedFuncBase<Func<T, TRet>>, IArgCastedFunc<TRet>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArgCastedFunc() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TRet Invoke(object argToCast)
        {
            // An argument that is not a T reaches the Func as null. Calling this before Setup
            // throws NullReferenceException.
            return Func.Invoke(argToCast as T);
        }
    }

    public class FrontArgCastedFunc<T, TArg1, TRet> : ArgCastedFuncBase<Func<T, TArg1, TRet>>, IFrontArgCastedFunc<TArg1, TRet>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrontArgCastedFunc() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TRet Invoke(object argToCast, TArg1 arg1)
        {
            return Func.Invoke(argToCast as T, arg1);
        }
    }
}
