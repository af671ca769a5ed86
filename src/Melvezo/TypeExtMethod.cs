/*
 * Answers reflection questions about a Type: constructors, collection and generic shapes,
 * interfaces, base-class chains, and a C# source spelling of its name. GetCodableName maps
 * built-in types to keywords and turns Nullable<T> into T?. It rebuilds generic names from the
 * definition with recursively formatted arguments, then asks TypeEx.SelectProperNamespace whether
 * a using lets it drop the namespace. IsNullable and GetElementTypeEx feed that path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Melvezo
{
	public static class TypeExtMethod
	{
		#region HasDefaultConstructor, InvokeDefaultConstructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasDefaultConstructor(this System.Type type)
		{
			// GetConstructor with a Type array searches public instance constructors only, so a
			// private parameterless constructor gives false.
			return (type.GetConstructor(TypeEx.ZERO_TYPE_ARRAY) != null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object InvokeDefaultConstructor(this System.Type type)
		{
			var constructor = type.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);
			if(constructor == null)
				return null;

			// Null invokes the parameterless constructor with no arguments; a missing constructor
			// returns null above rather than throwing.
			return constructor.Invoke(null);
		}

		#endregion

		#region Collection Type

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsList(this System.Type type)
		{
			// Matches only the type itself, so a class deriving from List<int> gives false;
			// IsSubclassOfGenericDef walks the base classes instead.
			return type.IsGenericOf(typeof(List<>));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDictionary(this System.Type type)
		{
			return type.IsGenericOf(typeof(Dictionary<,>));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsHashSet(this System.Type type)
		{
			return type.IsGenericOf(typeof(HashSet<>));
		}

		#endregion

		#region Special Type

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsNullable(this System.Type type)
		{
			return IsGenericOf(type, typeof(Nullable<>));
		}

		#endregion

		#region GetElementTypeEx, GetGenericElementType

		// Reflection / Serialization에서 Collection 원소에 대한 Type을 얻어낼때 유용합니다.
		// 만약 유형이 List<T>나 HashSet<T>, Nullable<T>이면 T를 리턴하며,
		// 해당 유형이 배열이면 배열 원소 Type을 리턴합니다.

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Type GetElementTypeEx(this System.Type type)
		{
			// For example, int[] gives int, List<string> gives string and int? gives int, while
			// Dictionary<K,V> and any other type give null.
			if (type.IsArray)
				return type.GetElementType();

			if (type.IsList() || type.IsHashSet())
				return type.GetGenericArguments()[0];

			if (type.IsNullable())
				return type.GetGenericArguments()[0];

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Type GetGenericElementType(this System.Type type, int index)
		{
			var ga = type.GetGenericArguments();
			// A non-generic type has no arguments, so any index gives null, as does an index past
			// the end.
			return (ga.Length > index) ? ga[index] : null;
		}

		#endregion

		#region HasInterface

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasInterface<T>(this Type type)
		{
			return type.HasInterface(typeof(T));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasInterface(this Type type, Type interfaceType)
		{
			// GetInterfaces includes inherited interfaces, and the test is exact equality, so an
			// open definition such as typeof(IList<>) does not match IList<int>.
			var ilist = type.GetInterfaces();
			for (var i = 0; i < ilist.Length; ++i)
			{
				if (ilist[i] == interfaceType)
					return true;
			}
			return false;
		}

		#endregion

		#region extends Type traits Method

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSubclassOfInclusive(this System.Type type, System.Type parent)
		{
			// IsSubclassOf excludes the type itself, so the equality check adds it.
			return (type.IsSubclassOf(parent) || type == parent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsGenericOf(this System.Type type, System.Type genericDef)
		{
			return (type.IsGenericType) ? (type.GetGenericTypeDefinition() == genericDef) : false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSubclassOfGenericDef(this System.Type type, System.Type genericDef)
		{
			// For class B : List<int>, the first pass checks B, then BaseType List<int>, whose
			// definition matches.
			while (type != typeof(object))
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == genericDef)
					return true;

				type = type.BaseType;
			}

			return false;
		}
		#endregion


		#region extends Type Reflection Method

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<Type> GetHierarchyTypes(this Type type, bool toDerivedClassOrder = false, bool excludeObject = false)
		{
			var list = new List<Type>();
			// For C deriving from B, the list is C, B, object; toDerivedClassOrder reverses it to
			// object, B, C.
			while (type != typeof(object))
			{
				list.Add(type);
				type = type.BaseType;
			}

			if (!excludeObject)
				list.Add(typeof(object));

			if (toDerivedClassOrder)
				list.Reverse();

			return list;
		}
		#endregion

		#region GetCodableName

		// 주어진 Type을 C#에서 실제 코드로 쓰일 수 있는 형태의 String으로 만듭니다.
		// 예를 들어, List<int> 같은 경우는 단순히 ToString()된 결과물로 하면 적절치 않습니다. 
		// 왜냐하면 ToString의 형태는 System.Collections.Generic.List`1[System.Int32] 와 같이 스펠링이 많이 틀리기 때문입니다.
		//
		// 이 함수는 다음의 형태로 스트링을 돌려줍니다.
		// List<int>, List<List<int>>, List<Dictionary<List<int>,int>>, Dictionary<int,string>, IRouter

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetCodableName(this System.Type type, List<string> usings = null)
		{
			// 보다 기본적인 Type에 대한 처리
			if (type == typeof(bool)) return "bool";
			if (type == typeof(byte)) return "byte";
			if (type == typeof(sbyte)) return "sbyte";
			if (type == typeof(char)) return "char";
			if (type == typeof(short)) return "short";
			if (type == typeof(ushort)) return "ushort";
			if (type == typeof(int)) return "int";
			if (type == typeof(uint)) return "uint";
			if (type == typeof(long)) return "long";
			if (type == typeof(ulong)) return "ulong";
			if (type == typeof(float)) return "float";
			if (type == typeof(double)) return "double";
			if (type == typeof(string)) return "string";
			if (type == typeof(void)) return "void";

			if (type.IsNullable())
			{
				// int? becomes "int?"; the usings are not passed on, so the inner type keeps its
				// full namespace.
				return GetCodableName(GetElementTypeEx(type)) + "?";
			}

			var sb = new StringBuilder();
			sb.Length = 0;

			if (type.IsGenericType)
			{
				var genericTypeDef = type.GetGenericTypeDefinition();
				sb.Append(genericTypeDef.FullName);

				// The definition's FullName ends in a backtick and arity, e.g.
				// "System.Collections.Generic.Dictionary`2", so the builder is cut back to the
				// backtick before "<" is added.
				var index = genericTypeDef.FullName.IndexOf('`');
				if (index == -1) throw new Exception("TypeExtMethod.GetCodableName(): It's GenericType. But can't find ` character: " + type.FullName);

				sb.Length = index;
				sb.Append('<');

				var genericArgs = type.GetGenericArguments();
				for (var i = 0; i < genericArgs.Length; ++i)
				{
					var genericArgType = genericArgs[i];

					if (i != 0) sb.Append(',');
					// Arguments are formatted recursively with the same usings and joined without
					// spaces, giving e.g. "System.Collections.Generic.Dictionary<int,string>".
					sb.Append(GetCodableName(genericArgType, usings));
				}

				sb.Append('>');
			}
			else
			{
				// A non-generic FullName is used as it is, so an array such as int[] appears as
				// "System.Int32[]" rather than "int[]".
				sb.Append(type.FullName);
			}

			var initialNamespace = sb.ToString();

			// using 정보가 주어지면, Namespace를 치환합니다.
			if (usings != null)
			{
				// With usings containing "System.Collections.Generic",
				// "System.Collections.Generic.List<int>" matches at length 26 and the result is
				// "List<int>"; the argument namespaces were already shortened in the recursion.
				var fillerNamespace = TypeEx.SelectProperNamespace(initialNamespace, usings);
				if (fillerNamespace != null)
				{
					// Namespace 이후 문자열만 추출. <some.test.hello.GUsing> --> <GUsing>
					return initialNamespace.Substring(fillerNamespace.Length + 1).Replace('+', '.');
				}
			}

			// Nested types appear as Outer+Inner in FullName; C# source writes Outer.Inner. The '+' is
			// kept until the namespace is chosen, so an outer type is not taken for a namespace.
			return initialNamespace.Replace('+', '.');
		}
		#endregion


	}
}
