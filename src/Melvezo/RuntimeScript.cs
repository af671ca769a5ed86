/*
 * Calls static methods named by a "Namespace.Class.Method" string inside the assembly held by
 * GameSystem.RuntimeAssembly.Catalog. A call can return a typed result, or its IEnumerator can be
 * wrapped into a Chore. Lookups go through a static name-to-MethodInfo cache: FindCached checks it
 * first. On a miss, Parse, FindType and FindMethod resolve the method, and AddCached stores it.
 * The cache belongs to one assembly and is emptied whenever the catalog's assembly differs from
 * the one recorded at the last store. Arguments must match parameter types exactly, with no
 * conversion.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
	public class RuntimeScript
	{
		/// <summary>
		/// Records the assembly the cached entries came from. It is null until the first AddCached,
		/// so the first FindCached always clears the cache and misses.
		/// </summary>
		private static Assembly lastAssembly;
		/// <summary>
		/// The cache is keyed by the method string alone, so one name holds one overload at a time.
		/// A call with different argument types evicts the entry and resolves it again.
		/// </summary>
		private static Dictionary<string, MethodInfo> cachedMethods = new Dictionary<string, MethodInfo>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RuntimeScript()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Invoke(string fullMethodName, params object[] parameters)
		{
			// A null return type lets a cached method be reused whatever it returns.
			MethodInfo method = FindCached(fullMethodName, null, parameters);
			if (method == null)
			{
				if (!Parse(fullMethodName, out string className, out string methodName))
				{
					return false;
				}

				Type type = FindType(className);
				if (type == null)
				{
					UnityEngine.Debug.LogError("RuntimeScript.Invoke(): No such class found: " + fullMethodName);
					return false;
				}

				method = FindMethod(type, methodName, parameters);
				if (method == null)
				{
					UnityEngine.Debug.LogError("RuntimeScript.Invoke(): No such method. Check method name, static, parameter type: " + fullMethodName);
					return false;
				}

				AddCached(fullMethodName, method);
			}

			// The target is null because only static methods are resolved.
			method.Invoke(null, parameters);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool InvokeWithReturn<T>(string fullMethodName, out T ret, params object[] parameters)
		{
			ret = default(T);

			MethodInfo method = FindCached(fullMethodName, typeof(T), parameters);
			if (method == null)
			{
				if (!Parse(fullMethodName, out string className, out string methodName))
				{
					return false;
				}

				Type type = FindType(className);
				if (type == null)
				{
					UnityEngine.Debug.LogError("RuntimeScript.InvokeWithReturn(): No such class found: " + fullMethodName);
					return false;
				}

				method = FindMethod(type, methodName, parameters);
				if (method == null)
				{
					UnityEngine.Debug.LogError("RuntimeScript.InvokeWithReturn(): No such method. Check method name, static, parameter type: " + fullMethodName);
					return false;
				}

				// The return type must equal T exactly, so a method declared to return a subclass
				// of T is rejected.
				if (method.ReturnType != typeof(T))
				{
					UnityEngine.Debug.LogError("RuntimeScript.InvokeWithReturn(): Return type invalid. It should be " + typeof(T).Name + " : " + fullMethodName);
					return false;
				}

				AddCached(fullMethodName, method);
			}

			var retObj = method.Invoke(null, parameters);
			ret = (T)retObj;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerator InvokeEnumerator(string fullMethodName, params object[] parameters)
		{
			// Null is returned both for any lookup failure and when the invoked method itself
			// returns null.
			if (!InvokeWithReturn<IEnumerator>(fullMethodName, out var routine, parameters))
				return null;

			return routine;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore CreateChore(string fullMethodName, params object[] parameters)
		{
			var routinue = InvokeEnumerator(fullMethodName, parameters);
			if (routinue == null)
				return null;

			// CreateChore and ExecuteChore differ only in calling Chore.Create versus
			// Chore.Execute.
			return Chore.Create(routinue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Chore ExecuteChore(string fullMethodName, params object[] parameters)
		{
			var routinue = InvokeEnumerator(fullMethodName, parameters);
			if (routinue == null)
				return null;

			return Chore.Execute(routinue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static MethodInfo FindCached(string fullMethodName, Type retType, object[] parameters)
		{
			Assembly assembly = GameSystem.RuntimeAssembly.Catalog.Assembly;
			if (lastAssembly != assembly)
			{
				// The cache is emptied here, but lastAssembly is updated only by the next
				// AddCached.
				cachedMethods.Clear();
				return null;
			}

			MethodInfo method = cachedMethods.GetOrDefault(fullMethodName);
			if (method == null)
				return null;

			// A cached method whose parameters don't fit these arguments is dropped, so the caller
			// resolves again.
			if (!IsParameterTypeValid(method, parameters))
			{
				cachedMethods.Remove(fullMethodName);
				return null;
			}

			if (retType != null)
			{
				if (method.ReturnType != retType)
				{
					cachedMethods.Remove(fullMethodName);
					return null;
				}
			}

			return method;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddCached(string fullMethodName, MethodInfo methodInfo)
		{
			lastAssembly = GameSystem.RuntimeAssembly.Catalog.Assembly;
			cachedMethods.Add(fullMethodName, methodInfo);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool Parse(string methodName, out string classPart, out string methodPart)
		{
			// The split point is the last dot. For "A.B.C.Run", the dot before "Run" divides the
			// class part from the method part.
			var idx = methodName.LastIndexOf('.');
			if (idx == -1)
			{
				UnityEngine.Debug.LogError("RuntimeScript.Parse(): Method string should contain class part: " + methodName);
				classPart = null;
				methodPart = null;
				return false;
			}

			methodName.Slice(idx, out classPart, out methodPart);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Type FindType(string typeName)
		{
			Assembly assembly = GameSystem.RuntimeAssembly.Catalog.Assembly;
			// With throwOnError false, an unknown name yields null instead of throwing. The name
			// must include the namespace.
			return assembly.GetType(typeName, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static MethodInfo FindMethod(Type type, string methodName, object[] parameters)
		{
			// Only static methods, public or non-public, are searched, so instance methods never
			// match.
			var methods = type.GetMethods(
				BindingFlags.Static |
				BindingFlags.Public |
				BindingFlags.NonPublic
				);

			for (int idx = 0; idx < methods.Length; ++idx)
			{
				MethodInfo method = methods[idx];
				if (method.Name != methodName)
					continue;

				// The first same-named method whose parameters fit wins, in the order reflection
				// returns them.
				if (IsParameterTypeValid(method, parameters))
					return method;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsParameterTypeValid(MethodInfo method, object[] parameters)
		{
			var dstParameters = method.GetParameters();
			if (dstParameters.Length != parameters.Length)
				return false;

			for (int idx = 0; idx < parameters.Length; ++idx)
			{
				object srcParam = parameters[idx];
				Type dstType = dstParameters[idx].ParameterType;

				// A null argument fits any reference-type parameter. A null for an int? parameter
				// is rejected because Nullable<T> is a value type.
				if (srcParam == null)
				{
					if (dstType.IsValueType)
						return false;

					continue;
				}

				// Types must match exactly: a string argument fails an object parameter, and an
				// int fails a long one.
				if (srcParam.GetType() != dstType)
					return false;
			}

			return true;
		}
	}
}
