/*
 * Wraps a strongly typed delegate so that callers holding only a runtime Type and an object
 * argument can invoke it. ArgCastedActionCreator builds the closed generic wrapper through
 * reflection, Setup stores the delegate, and Invoke converts the object argument with an as cast
 * before calling it. The Front variants put the cast argument first and the Rear variants put it
 * last; the other arguments pass through with their static types. Setup must run before Invoke,
 * because the delegate field starts out null.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public abstract class ArgCastedActionBase<T> where T : class
    {
        /// <summary>
        /// Holds the delegate given to Setup. It stays null until then, so Invoke on a wrapper that
        /// was never set up throws NullReferenceException.
        /// </summary>
        protected T Action;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ArgCastedActionBase() { }

        public Type DelegateType { [MethodImpl(MethodImplOptions.NoInlining)] get => typeof(T); }
        /// <summary>
        /// True once Setup has stored a non-null delegate; calling Setup(null) leaves this false.
        /// </summary>
        public bool IsSetuped { [MethodImpl(MethodImplOptions.NoInlining)] get => Action is not null; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(object obj)
        {
            // This is a direct cast, so an object of another delegate type throws
            // InvalidCastException. A null object is accepted and clears the stored delegate.
            Action = (T)obj;
        }
    }

    // delegate(ArgType argType); 의 형태에 객체를 캐스팅하여 Invoke
    public class ArgCastedAction<T> : ArgCastedActionBase<Action<T>>, IArgCastedAction, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArgCastedAction() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Invoke(object argToCast)
        {
            // The as cast never throws. An argument of another type reaches the delegate as null,
            // the same as a null argument.
            Action.Invoke(argToCast as T);
        }
    }

    // delegate(ArgType argType, Arg1Type arg1); 의 형태에 객체를 캐스팅하여 Invoke
    public class FrontArgCastedAction<T, TArg1> : ArgCastedActionBase<Action<T, TArg1>>, IFrontArgCastedAction<TArg1>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrontArgCastedAction() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Invoke(object argToCast, TArg1 arg1)
        {
            Action.Invoke(argToCast as T, arg1);
        }
    }

    // delegate(ArgType argType, Arg1Type arg1, Arg2Type arg2); 의 형태에 객체를 캐스팅하여 Invoke
    public class FrontArgCastedAction<T, TArg1, TArg2> : ArgCastedActionBase<Action<T, TArg1, TArg2>>, IFrontArgCastedAction<TArg1, TArg2>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrontArgCastedAction() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Invoke(object argToCast, TArg1 arg1, TArg2 arg2)
        {
            Action.Invoke(argToCast as T, arg1, arg2);
        }
    }

    // delegate(Arg1Type arg1, ArgType argType); 의 형태에 객체를 캐스팅하여 Invoke
    public class RearArgCastedAction<TArg1, T> : ArgCastedActionBase<Action<TArg1, T>>, IRearArgCastedAction<TArg1>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RearArgCastedAction() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Invoke(TArg1 arg1, object argToCast)
        {
            // Uses the same conversion as the front variants, but the cast argument is the last
            // delegate parameter.
            Action.Invoke(arg1, argToCast as T);
        }
    }

    // delegate(Arg1Type arg1, Arg2Type arg2, ArgType argType); 의 형태에 객체를 캐스팅하여 Invoke
    public class RearArgCastedAction<TArg1, TArg2, T> : ArgCastedActionBase<Action<TArg1, TArg2, T>>, IRearArgCastedAction<TArg1, TArg2>, IArgCastedActionBase where T : class
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RearArgCastedAction() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Invoke(TArg1 arg1, TArg2 arg2, object argToCast)
        {
            Action.Invoke(arg1, arg2, argToCast as T);
        }
    }

    public class ArgCastedActionCreator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArgCastedActionCreator() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IArgCastedAction Create(Type argType)
        {
            // MakeGenericType throws ArgumentException when argType breaks the class constraint,
            // for example typeof(int). For typeof(string) it yields ArgCastedAction<string>.
            Type type = typeof(ArgCastedAction<>).MakeGenericType(argType);
            return Activator.CreateInstance(type) as IArgCastedAction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IFrontArgCastedAction<TArg1> CreateFrontCasted<TArg1>(Type argType)
        {
            // The cast type is the first type argument and TArg1 the second. For example,
            // CreateFrontCasted<int>(typeof(string)) builds FrontArgCastedAction<string, int>,
            // whose Setup expects an Action<string, int>.
            Type type = typeof(FrontArgCastedAction<,>).MakeGenericType(argType, typeof(TArg1));
            return Activator.CreateInstance(type) as IFrontArgCastedAction<TArg1>;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IFrontArgCastedAction<TArg1, TArg2> CreateFrontCasted<TArg1, TArg2>(Type argType)
        {
            Type type = typeof(FrontArgCastedAction<,,>).MakeGenericType(argType, typeof(TArg1), typeof(TArg2));
            return Activator.CreateInstance(type) as IFrontArgCastedAction<TArg1, TArg2>;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRearArgCastedAction<TArg1> CreateRearCasted<TArg1>(Type argType)
        {
            // The order is reversed from the front variants: the pass-through types come first and
            // argType comes last, matching RearArgCastedAction's type parameters.
            Type type = typeof(RearArgCastedAction<,>).MakeGenericType(typeof(TArg1), argType);
            return Activator.CreateInstance(type) as IRearArgCastedAction<TArg1>;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IRearArgCastedAction<TArg1, TArg2> CreateRearCasted<TArg1, TArg2>(Type argType)
        {
            Type type = typeof(RearArgCastedAction<,,>).MakeGenericType(typeof(TArg1), typeof(TArg2), argType);
            return Activator.CreateInstance(type) as IRearArgCastedAction<TArg1, TArg2>;
        }
    }

}
