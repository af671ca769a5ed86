/*
 * Builds partial applications: each Bind method fixes one argument position of an Action or Func
 * to a given value and returns a new delegate that takes the remaining arguments in their original
 * order. The bound value is captured in a closure when the Bind method is called, so a value type
 * is frozen then, while a reference type keeps pointing at the same object and later changes to
 * that object show up on each call. Calls can be chained to fix several positions, e.g.
 * Bind1st(Bind2nd(f, b), a) yields a delegate that calls f(a, b, ...).
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa
{
    public static class FunctorEx
    {
        /// <summary>
        /// The wrapper slots the fixed value in as the last argument, so the caller supplies only
        /// the first three.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1, T2, T3> Bind4th<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T4 bindValue)
        {
            // A new closure object is allocated on every Bind call; the inlining hint applies to
            // this method, not to the returned delegate.
            return delegate (T1 v1, T2 v2, T3 v3) {
                // The target delegate is not checked here; a null action fails only when the
                // returned delegate is invoked, with a NullReferenceException.
                action(v1, v2, v3, bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, T2, T3, TResult> Bind4th<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> func, T4 bindValue)
        {
            return delegate (T1 v1, T2 v2, T3 v3) {
                return func(v1, v2, v3, bindValue);
            };
        }


        /// <summary>
        /// Fixes the third position of a four-argument action; the returned delegate still takes
        /// the fourth argument after the first two, not in place of the third.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1, T2, T4> Bind3rd<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T3 bindValue)
        {
            return delegate (T1 v1, T2 v2, T4 v4) {
                action(v1, v2, bindValue, v4);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1, T2> Bind3rd<T1, T2, T3>(Action<T1, T2, T3> action, T3 bindValue)
        {
            return delegate (T1 v1, T2 v2) {
                action(v1, v2, bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, T2, T4, TResult> Bind3rd<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> func, T3 bindValue)
        {
            return delegate (T1 v1, T2 v2, T4 v4) {
                return func(v1, v2, bindValue, v4);
            };
        }

        /// <summary>
        /// Example: Bind3rd((a, b, c) =&gt; a + b * c, 10) called with (1, 2) evaluates 1 + 2 * 10
        /// = 21.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, T2, TResult> Bind3rd<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T3 bindValue)
        {
            return delegate (T1 v1, T2 v2) {
                return func(v1, v2, bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1, T3, T4> Bind2nd<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T2 bindValue)
        {
            return delegate (T1 v1, T3 v3, T4 v4) {
                action(v1, bindValue, v3, v4);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1, T3> Bind2nd<T1, T2, T3>(Action<T1, T2, T3> action, T2 bindValue)
        {
            return delegate (T1 v1, T3 v3) {
                action(v1, bindValue, v3);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T1> Bind2nd<T1, T2>(Action<T1, T2> action, T2 bindValue)
        {
            return delegate (T1 v1) {
                action(v1, bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, T3, T4, TResult> Bind2nd<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> func, T2 bindValue)
        {
            return delegate (T1 v1, T3 v3, T4 v4) {
                return func(v1, bindValue, v3, v4);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, T3, TResult> Bind2nd<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T2 bindValue)
        {
            return delegate (T1 v1, T3 v3) {
                return func(v1, bindValue, v3);
            };
        }

        /// <summary>
        /// Example: with subtract = (x, y) =&gt; x - y, Bind2nd(subtract, 3) called with 10
        /// computes subtract(10, 3) = 7, whereas Bind1st(subtract, 3) called with 10 computes 3 -
        /// 10 = -7.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T1, TResult> Bind2nd<T1, T2, TResult>(Func<T1, T2, TResult> func, T2 bindValue)
        {
            return delegate (T1 v1) {
                return func(v1, bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T2, T3, T4> Bind1st<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 bindValue)
        {
            return delegate (T2 v2, T3 v3, T4 v4) {
                action(bindValue, v2, v3, v4);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T2, T3> Bind1st<T1, T2, T3>(Action<T1, T2, T3> action, T1 bindValue)
        {
            return delegate (T2 v2, T3 v3) {
                action(bindValue, v2, v3);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action<T2> Bind1st<T1, T2>(Action<T1, T2> action, T1 bindValue)
        {
            return delegate (T2 v2) {
                action(bindValue, v2);
            };
        }

        /// <summary>
        /// Binding the only argument gives a parameterless Action, which defers the call until the
        /// Action is invoked.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Action Bind1st<T1>(Action<T1> action, T1 bindValue)
        {
            return delegate () {
                action(bindValue);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T2, T3, T4, TResult> Bind1st<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> func, T1 bindValue)
        {
            return delegate (T2 v2, T3 v3, T4 v4) {
                return func(bindValue, v2, v3, v4);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T2, T3, TResult> Bind1st<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 bindValue)
        {
            return delegate (T2 v2, T3 v3) {
                return func(bindValue, v2, v3);
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<T2, TResult> Bind1st<T1, T2, TResult>(Func<T1, T2, TResult> func, T1 bindValue)
        {
            return delegate (T2 v2) {
                return func(bindValue, v2);
            };
        }

        /// <summary>
        /// The Func overloads of each Bind name are chosen over the Action overloads by the
        /// delegate type passed in, so the return value is preserved through the wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Func<TResult> Bind1st<T1, TResult>(Func<T1, TResult> func, T1 bindValue)
        {
            return delegate () {
                return func(bindValue);
            };
        }
    }
}
