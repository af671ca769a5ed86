/*
 * Extension helpers for Chore and for lists of chores. One set starts a routine through
 * Chore.Execute and records the result in a list. The other cancels a single chore or every chore
 * in a list.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class ChoreExtMethod
	{
		// Chore의 수행과 List에 추가하는 작업을 한꺼번에
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T ExecuteAndAdd<T>(this List<T> list, Func<IEnumerator> func) 
			where T : Chore
		{
			Chore chore = Chore.Execute(func);
			// The `as T` cast yields null when the executed chore is not a T, and that null is
			// still added to the list and returned.
			T t = chore as T;
			list.Add(t);
			return t;
		}

		// Chore의 수행과 List에 추가하는 작업을 한꺼번에
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T ExecuteAndAdd<T, TArg1>(this List<T> list, Func<TArg1, IEnumerator> func, TArg1 arg1) 
			where T : Chore
		{
			Chore chore = Chore.Execute(func, arg1);
			T t = chore as T;
			list.Add(t);
			return t;
		}

		// null 검사하면서 취소
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SafeCancel(this Chore chore)
		{
			if (chore != null) chore.Cancel();
		}

		// 스택에 없으면 취소
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CancelIfNotOnStack(this Chore chore)
		{
			// Chores that report IsOnStack are left running; a null chore is ignored, as in
			// SafeCancel.
			if (chore != null && !chore.IsOnStack) chore.Cancel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CancelAll<T>(this List<T> list)
			where T : Chore
		{
			// Entries are cancelled in index order and stay in the list. A null entry makes Cancel
			// throw, unlike SafeCancel.
			for (int i = 0; i < list.Count; ++i)
			{
				T chore = list[i];
				chore.Cancel();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CancelAndClearAll<T>(this List<T> list)
			where T : Chore
		{
			for (int i = 0; i < list.Count; ++i)
			{
				T chore = list[i];
				chore.Cancel();
			}

			// The list is cleared only after the loop has cancelled every entry, so no chore is
			// dropped from the list while still uncancelled.
			list.Clear();
		}
	}
}
