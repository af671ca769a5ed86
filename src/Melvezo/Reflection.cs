/*
 * Resolves types, fields, properties, methods and constructors by name at runtime and reads,
 * writes, invokes or instantiates them, including non-public and static members. Each public
 * overload takes either an instance, whose runtime type is used for the lookup, or a Type with a
 * null target, and then forwards to one private worker (Get, Set, DoInvoke, DoGenericInvoke,
 * AddDelegate, RemoveDelegate). Method names may carry a parameter list such as
 * "Foo(Int32,String)" to pick one overload, parsed by FindOverloadedMethod and matched by
 * CompareParameter. The class holds no state apart from the separator table.
 */
namespace Melvezo {
	using System;
	using System.Reflection;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public static class Reflection {
		/// <summary>
		/// Both comma and space separate names, so "Foo(Int32,String)", "Foo(Int32, String)" and
		/// "Foo(Int32 String)" give the same list; RemoveEmptyEntries drops the empty pieces from
		/// doubled separators.
		/// </summary>
		static readonly char[] PARAM_SEPARATORS = new char[]{',', ' '};

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Type FindType(string typeName) {
			// Assemblies are searched in the order GetAssemblies returns them and the first hit
			// wins, so a name defined in two loaded assemblies resolves to whichever comes first.
			// The name must be namespace-qualified. Passing false means a miss yields null instead
			// of an exception.
			foreach (Assembly assem in AppDomain.CurrentDomain.GetAssemblies()) {
				Type type = assem.GetType(typeName, false);
				if (type != null) return type;
			}

			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Type FindType(Assembly assem, string typeName) {
			return assem.GetType(typeName, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MemberInfo FindMember(Type t, string memberName) {
			const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

			// Fields are tried before properties, so a field wins over a property of the same
			// name. Without FlattenHierarchy or DeclaredOnly, private members of base classes and
			// static members declared on base types are not found. Returns null when neither
			// exists.
			FieldInfo fieldInfo = t.GetField(memberName, BINDING_FLAGS);
			if (fieldInfo != null) return fieldInfo;

			return t.GetProperty(memberName, BINDING_FLAGS);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MemberInfo FindMember(object obj, string memberName) {
			return FindMember(obj.GetType(), memberName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MemberInfo FindMember<T>(string memberName) {
			return FindMember(typeof(T), memberName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Get(object obj, string memberName) {
			return Get(obj.GetType(), obj, memberName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Get<T>(object obj, string memberName) {
			// The cast unboxes exactly, so a boxed Int32 read as Get<long> throws
			// InvalidCastException rather than widening.
			return (T)Get(obj.GetType(), obj, memberName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Get(Type t, string memberName) {
			// A null target only works for static members.
			return Get(t, null, memberName);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Get<T>(Type t, string memberName) {
			return (T)Get(t, null, memberName);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Set(object obj, string memberName, object value) {
			Set(obj.GetType(), obj, memberName, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Set<T>(object obj, string memberName, T value) {
			Set(obj.GetType(), obj, memberName, value);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Set(Type t, string memberName, object value) {
			Set(t, null, memberName, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Set<T>(Type t, string memberName, T value) {
			Set(t, null, memberName, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodInfo FindMethod(Type t, string methodName) {
			const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

			// GetMethod by name alone throws AmbiguousMatchException when the name is overloaded;
			// callers then need the "Name(Types)" form handled by FindOverloadedMethod.
			return t.GetMethod(methodName, BINDING_FLAGS);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodInfo FindMethod(object obj, string methodName) {
			return FindMethod(obj.GetType(), methodName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodInfo FindMethod<T>(string methodName) {
			return FindMethod(typeof(T), methodName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodInfo FindOverloadedMethod(Type t, string methodName) {
			const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

			// Parsing example: for "Foo(Int32, String)", p1 is 3 and p2 is 17, so the name is
			// "Foo" and the text between the parentheses is "Int32, String", which splits into
			// ["Int32", "String"]. "Foo()" yields an empty list, which matches only parameterless
			// overloads.
			int p1 = methodName.IndexOf('(');
			if (p1 < 0) return null;

			// p2 is the first ')' in the string; a missing ')' gives -1, and a ')' before '(' is
			// also caught by this check, so both return null.
			int p2 = methodName.IndexOf(')');
			if (p2 < p1) return null;

			string realMethodName = methodName.Substring(0, p1);
			string paramNamesString = methodName.Substring(p1 + 1, p2 - p1 - 1);
			string[] paramTypeNames = paramNamesString.Split(PARAM_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);

			MethodInfo[] methodInfos = t.GetMethods(BINDING_FLAGS);
			// Returns the first method, in GetMethods order, whose name and parameter names both
			// match.
			foreach (MethodInfo info in methodInfos) {
				if (info.Name != realMethodName) continue;
				if (!CompareParameter(info, paramTypeNames)) continue;
				return info;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MethodInfo FindOverloadedMethod(Type t, string methodName, params Type[] paramTypes) {
			const BindingFlags BINDING_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

			MethodInfo[] methodInfos = t.GetMethods(BINDING_FLAGS);
			for (int i = 0; i < methodInfos.Length; ++i) {
				MethodInfo info = methodInfos[i];
				if (info.Name != methodName) continue;
				// Compared by exact Type equality, so typeof(object) does not match a string
				// parameter.
				if (!CompareParameter(info, paramTypes)) continue;
				return info;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Invoke(object obj, string methodName, params object[] args) {
			return DoInvoke(obj.GetType(), obj, methodName, args);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Invoke<T>(object obj, string methodName, params object[] args) {
			return (T)DoInvoke(obj.GetType(), obj, methodName, args);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object Invoke(Type t, string methodName, params object[] args) {
			return DoInvoke(t, null, methodName, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Invoke<T>(Type t, string methodName, params object[] args) {
			return (T)DoInvoke(t, null, methodName, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GenericInvoke(object obj, string methodName, Type genericArg, params object[] args) {
			return DoGenericInvoke(obj.GetType(), obj, methodName, genericArg, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T GenericInvoke<T>(object obj, string methodName, Type genericArg, params object[] args) {
			return (T)DoGenericInvoke(obj.GetType(), obj, methodName, genericArg, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GenericInvoke(Type t, string methodName, Type genericArg, params object[] args) {
			return DoGenericInvoke(t, null, methodName, genericArg, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T GenericInvoke<T>(Type t, string methodName, Type genericArg, params object[] args) {
			return (T)DoGenericInvoke(t, null, methodName, genericArg, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetMethodDelegate(Type t, string methodName) {
			MethodInfo methodInfo = FindMethod(t, methodName);
			Type delegateType = DelegateEx.GetGenericDelegateType(methodInfo);
			// With throwOnBindFailure false, CreateDelegate returns null instead of throwing when
			// the method cannot bind to the delegate type; the null target is for static methods.
			return Delegate.CreateDelegate(delegateType, null, methodInfo, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetMethodDelegate(object obj, string methodName) {
			MethodInfo methodInfo = FindMethod(obj, methodName);
			Type delegateType = DelegateEx.GetGenericDelegateType(methodInfo);
			return Delegate.CreateDelegate(delegateType, obj, methodInfo, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T GetMethodDelegate<T>(Type t, string methodName) {
			MethodInfo methodInfo = FindMethod(t, methodName);
			Type delegateType = DelegateEx.GetGenericDelegateType(methodInfo);
			// The detour through object is required because C# allows no direct cast from Delegate
			// to an unconstrained type parameter.
			return (T)(object)Delegate.CreateDelegate(delegateType, null, methodInfo, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T GetMethodDelegate<T>(object obj, string methodName) {
			MethodInfo methodInfo = FindMethod(obj, methodName);
			Type delegateType = DelegateEx.GetGenericDelegateType(methodInfo);
			return (T)(object)Delegate.CreateDelegate(delegateType, obj, methodInfo, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Delegate AddDelegate(object obj, string delegateName, object dg) {
			return AddDelegate(obj.GetType(), obj, delegateName, dg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Delegate AddDelegate(Type t, string delegateName, object dg) {
			return AddDelegate(t, null, delegateName, dg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T AddDelegate<T>(object obj, string delegateName, object dg) where T : class {
			// The as-cast returns null instead of throwing when the combined delegate is not a T,
			// which is why T must be a reference type.
			return AddDelegate(obj.GetType(), obj, delegateName, dg) as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T AddDelegate<T>(Type t, string delegateName, object dg) where T : class {
			return AddDelegate(t, null, delegateName, dg) as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Delegate RemoveDelegate(object obj, string delegateName, object dg) {
			return RemoveDelegate(obj.GetType(), obj, delegateName, dg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Delegate RemoveDelegate(Type t, string delegateName, object dg) {
			return RemoveDelegate(t, null, delegateName, dg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T RemoveDelegate<T>(object obj, string delegateName, object dg) where T : class {
			return RemoveDelegate(obj.GetType(), obj, delegateName, dg) as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T RemoveDelegate<T>(Type t, string delegateName, object dg) where T : class {
			return RemoveDelegate(t, null, delegateName, dg) as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object New(Type t, params object[] args) {
			// Each argument must be non-null because the constructor is chosen from the arguments'
			// runtime types. With no arguments the types array is empty and the parameterless
			// constructor is requested.
			Type[] types = new Type[args.Length];
			for (int i = 0; i < types.Length; ++i) {
				types[i] = args[i].GetType();
			}

			// GetConstructor(Type[]) searches public instance constructors only; if none fits, New
			// returns null instead of throwing.
			ConstructorInfo info = t.GetConstructor(types);
			if (info == null) return null;

			return info.Invoke(args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T New<T>(Type t, params object[] args) {
			return (T)New(t, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static object Get(Type t, object obj, string memberName) {
			MemberInfo memberInfo = FindMember(t, memberName);
			// Unlike the delegate helpers, a missing member is reported here with the full type
			// name.
			if (memberInfo == null) throw new Exception("No such member: " + t.FullName + "." + memberName);
			return memberInfo.GetValue(obj);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void Set(Type t, object obj, string memberName, object value) {
			MemberInfo memberInfo = FindMember(t, memberName);
			if (memberInfo == null) throw new Exception("No such member: " + t.FullName + "." + memberName);
			memberInfo.SetValue(obj, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static object DoInvoke(Type t, object obj, string methodName, object[] args) {
			// A '(' anywhere in the name switches to signature matching. The error text appends
			// "()" only for bare names, so both forms read like "Type.Name(...)".
			bool hasDefinedParams = methodName.IndexOf('(') != -1;
			MethodInfo info = hasDefinedParams ? FindOverloadedMethod(t, methodName) : FindMethod(t, methodName);
			if (info == null) throw new Exception("No such method: " + t.FullName + "." + methodName + (hasDefinedParams ? string.Empty : "()"));
			// For a static method obj is null. Exceptions thrown inside the target method reach
			// the caller wrapped in TargetInvocationException.
			return info.Invoke(obj, args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static object DoGenericInvoke(Type t, object obj, string methodName, Type genericArg, object[] args) {
			bool hasDefinedParams = methodName.IndexOf('(') != -1;
			MethodInfo methodInfo = hasDefinedParams ? FindOverloadedMethod(t, methodName) : FindMethod(t, methodName);
			if (methodInfo == null) throw new Exception("No such method: " + t.FullName + "." + methodName + (hasDefinedParams ? string.Empty : "()"));
			
			// Exactly one generic argument is supplied, so the found method must be a generic
			// definition with one type parameter, or MakeGenericMethod throws.
			MethodInfo genericMethodInfo = methodInfo.MakeGenericMethod(genericArg);
			return genericMethodInfo.Invoke(obj, args);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool CompareParameter(MethodInfo info, string[] paramTypeNames) {
			ParameterInfo[] paramInfos = info.GetParameters();
			// Parameter counts must match exactly; optional and params parameters are not treated
			// specially.
			if (paramInfos.Length != paramTypeNames.Length) return false;

			for (int i = 0; i < paramInfos.Length; ++i) {
				ParameterInfo paramInfo = paramInfos[i];
				string paramTypeName = paramTypeNames[i];
				
				// Type.Name is the short name without namespace, for example "Int32", "String[]"
				// or "Int32&" for a ref parameter; GetCodableName offers a second accepted
				// spelling.
				if (paramInfo.ParameterType.Name != paramTypeName && paramInfo.ParameterType.GetCodableName() != paramTypeName) {
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool CompareParameter(MethodInfo info, Type[] paramTypes) {
			ParameterInfo[] paramInfos = info.GetParameters();
			if (paramInfos.Length != paramTypes.Length) return false;

			for (int i = 0; i < paramInfos.Length; ++i) {
				if (paramInfos[i].ParameterType != paramTypes[i]) {
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Delegate AddDelegate(Type t, object obj, string delegateName, object dg) {
			// The member's declared type drives the conversion, so dg is converted before it is
			// combined with the current value.
			MemberInfo memberInfo = FindMember(t, delegateName);
			Type fieldOrPropertyType = memberInfo.GetFieldOrPropertyType();
			object converted = DelegateEx.Convert(fieldOrPropertyType, dg);
			object oldDelegate = memberInfo.GetValue(obj);

			// With no handlers yet, the converted delegate is stored directly; otherwise it is
			// combined with the existing chain. Either way the value written back is returned.
			if (oldDelegate == null) {
				memberInfo.SetValue(obj, converted);
				return (Delegate)converted;
			} else {
				object newDelegate = DelegateEx.Combine(oldDelegate, converted);
				memberInfo.SetValue(obj, newDelegate);
				return (Delegate)newDelegate;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Delegate RemoveDelegate(Type t, object obj, string delegateName, object dg) {
			MemberInfo memberInfo = FindMember(t, delegateName);
			Type fieldOrPropertyType = memberInfo.GetFieldOrPropertyType();
			object converted = DelegateEx.Convert(fieldOrPropertyType, dg);
			object oldDelegate = memberInfo.GetValue(obj);
			
			// An empty member means there is nothing to remove; the member is left unwritten and
			// null is returned.
			if (oldDelegate == null) {
				return null;
			} else {
				// The result of the removal is written back even when it differs only by the
				// removed handler, and the same value is returned to the caller.
				object newDelegate = DelegateEx.Remove(oldDelegate, converted);
				memberInfo.SetValue(obj, newDelegate);
				return (Delegate)newDelegate;
			}
		}
	}
}
