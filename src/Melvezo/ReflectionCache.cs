using System ;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices ;
using UnityEngine ;
using UnityEngine.UI ;
using Random = UnityEngine.Random ;

namespace Melvezo
{
	/// <summary>
	/// 리플렉션 캐싱 지원
	/// </summary>
	public class ReflectionCache
	{
		/// <summary>
		/// 타입명으로 FindType()을 사용하여 타입 인스턴스를 얻음
		/// </summary>
		private Dictionary<string, Type> nameToType = new Dictionary<string, Type>();

		/// <summary>
		/// (타입 인스턴스 + 멤버명)으로 GetMember()를 사용하여 멤버 정보 인스턴스를 얻음
		/// </summary>
		private Dictionary<Type, Dictionary<string, MemberInfo>> nameToMemberInType = new Dictionary<Type, Dictionary<string, MemberInfo>>();

		/// <summary>
		/// (타입 인스턴스 + 멤버명)으로 GetMethod()를 사용하여 멤버 정보 인스턴스를 얻음
		/// </summary>
		private Dictionary<Type, Dictionary<string, MethodInfo>> nameToMethodInType = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>
		/// 매개변수 타입명 구분자
		/// </summary>
		private static readonly char[] PARAM_SEPARATORS = new char[] { ',', ' ' } ;

		//----------------------------------------------------------------------
		#region 타입 반환

		/// <summary>
		/// 타입 반환
		/// </summary>
		/// <param name="typeName">타입명 (namespace 포함)</param>
		///
		/// <returns>타입</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Type FindType (string typeName)
		{
			// Only found types are cached, so a name that exists nowhere scans all loaded
			// assemblies again on every call.
			Type ret = null ;

			//////////////////////////////////////////////////////////////////////
			// 캐싱되었으면
			ret = nameToType.GetOrDefault(typeName) ;

			//////////////////////////////////////////////////////////////////////
			if (ret != null)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// 어셈블리 목록을 얻어옴
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies() ;

			//////////////////////////////////////////////////////////////////////
			// 포함된 어셈블리를 순회함
			for (int i = 0 ; i < assemblies.Length ; i++)
			{
				// Assemblies are tried in the order GetAssemblies returns them.
				Assembly asm = assemblies[i] ;

				//////////////////////////////////////////////////////////////////
				// 타입이 있으면
				ret = asm.GetType(typeName, false) ;
				// The first assembly in GetAssemblies order that defines the name wins, and that
				// result is cached for every later call with the same name.
				if (ret != null)
				{
					// 캐싱함
					nameToType[typeName] = ret ;

					// 반환함
					return ret ;
				}
			}

			//////////////////////////////////////////////////////////////////////
			// 그 어디에도 없음
			return null ;
		}

		/// <summary>
		/// 타입 반환
		/// </summary>
		/// <param name="assem">어셈블리</param>
		/// <param name="typeName">타입명 (namespace 포함)</param>
		///
		/// <returns>타입</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Type FindType (Assembly assem , string typeName)
		{
			//////////////////////////////////////////////////////////////////////
			// 캐싱되어 있는지 먼저 확인함
			// 동일한 타입명을 가지지만 다른 어셈블리를 가지면
			Type ret = nameToType.GetOrDefault(typeName) ;
			// A cached type is reused only if it came from the requested assembly; otherwise the
			// lookup in assem replaces the cache entry for this name.
			if (ret != null && ret.Assembly == assem)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// 타입을 불러옴
			ret = assem.GetType(typeName, false) ;

			// 캐싱함
			nameToType[typeName] = ret ;

			// 반환함
			return ret ;
		}

		#endregion
		//------------------------------------------------------------------------------
		#region 멤버 접근 (멤버명 기반)

		//////////////////////////////////////////////////
		// 멤버 정보 반환

		/// <summary>
		/// 멤버 정보 반환
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 정보 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberInfo FindMember (Type t , string memberName)
		{
			// 타입으로 멤버 목록을 얻어옴
			Dictionary<string, MemberInfo> memberDic = nameToMemberInType.GetOrNew(t) ;

			//////////////////////////////////////////////////////////////////////
			// 캐싱된 멤버를 얻어옴
			MemberInfo ret = memberDic.GetOrDefault(memberName) ;
			// Only found members are cached, so an unknown name repeats the field and property
			// lookups each time.
			if (ret != null)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// Field 얻어옴
			ret = t.GetField(memberName, (BindingFlags) (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)) ;
			// Fields are tried before properties, so a field found under this name is returned
			// even if a property with the same name also exists.
			if (ret != null)
			{
				// 캐싱함
				memberDic[memberName] = ret ;

				// 반환함
				return ret ;
			}

			//////////////////////////////////////////////////////////////////////
			// Property 얻어옴
			ret = t.GetProperty(memberName, (BindingFlags) (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)) ;
			// Reached only when no field with this name exists; methods are never returned here.
			if (ret != null)
			{
				// 캐싱함
				memberDic[memberName] = ret ;

				// 반환함
				return ret ;
			}

			//////////////////////////////////////////////////////////////////////
			// 없음
			return null ;
		}

		/// <summary>
		/// 멤버 정보 반환
		/// </summary>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 정보 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberInfo FindMember (object obj , string memberName)
		{
			// 오브젝트 타입을 얻어옴
			Type t = obj.GetType() ;

			// obj must be non-null because its runtime type decides which member is looked up.
			return FindMember(t, memberName) ;
		}

		/// <summary>
		/// 멤버 정보 반환
		/// </summary>
		/// <typeparam name="T">타입</typeparam>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 정보 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberInfo FindMember<T> (string memberName)
		{
			// Uses the static type T, not the runtime type of any instance.
			return FindMember(typeof(T), memberName) ;
		}

		//////////////////////////////////////////////////
		// 멤버 내용 반환

		/// <summary>
		/// 멤버 내용 반환
		/// </summary>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 오브젝트</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Get (object obj , string memberName)
		{
			// 오브젝트 타입을 얻어옴
			Type t = obj.GetType() ;

			// The runtime type of obj is used, so members declared only on a derived type are
			// still found.
			return Get(t, obj, memberName) ;
		}

		/// <summary>
		/// 멤버 내용 반환
		/// </summary>
		/// <typeparam name="T">멤버 타입</typeparam>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Get<T> (object obj , string memberName)
		{
			// 오브젝트 타입을 얻어옴
			Type t = obj.GetType() ;

			// The cast throws InvalidCastException when the stored value is not a T, and unboxing
			// a null value to a value type T throws as well.
			return (T) Get(t, obj, memberName) ;
		}

		/// <summary>
		/// 멤버 내용 반환 (비인스턴스 멤버)
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 오브젝트</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Get (Type t , string memberName)
		{
			// With a null target only static fields and properties can be read.
			return Get(t, null, memberName) ;
		}

		/// <summary>
		/// 멤버 내용 반환 (비인스턴스 멤버)
		/// </summary>
		/// <typeparam name="T">멤버 타입</typeparam>
		/// <param name="t">타입</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Get<T> (Type t , string memberName)
		{
			// Same cast rules as the instance form; only static members can be read.
			return (T) Get(t, null, memberName) ;
		}

		//////////////////////////////////////////////////
		// 멤버 내용 변경

		/// <summary>
		/// 멤버 내용 변경
		/// </summary>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		/// <param name="value">값</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set (object obj , string memberName , object value)
		{
			// 오브젝트 타입을 얻어옴
			Type t = obj.GetType() ;

			// The runtime type of obj decides which member is written.
			Set(t, obj, memberName, value) ;
		}

		/// <summary>
		/// 멤버 내용 변경
		/// </summary>
		/// <typeparam name="T">멤버 타입</typeparam>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		/// <param name="value">값</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set<T> (object obj , string memberName , T value)
		{
			// 오브젝트 타입을 얻어옴
			Type t = obj.GetType() ;

			// value is boxed to object before it is passed on, so a value type T is written as a
			// copy.
			Set(t, obj, memberName, value) ;
		}

		/// <summary>
		/// 멤버 내용 변경 (비인스턴스 멤버)
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="memberName">멤버명</param>
		/// <param name="value">값</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set (Type t , string memberName , object value)
		{
			// With a null target only static fields and properties can be written.
			Set(t, null, memberName, value) ;
		}

		/// <summary>
		/// 멤버 내용 변경 (비인스턴스 멤버)
		/// </summary>
		/// <typeparam name="T">멤버 타입</typeparam>
		/// <param name="t">타입</param>
		/// <param name="memberName">멤버명</param>
		/// <param name="value">값 인스턴스</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Set<T> (Type t , string memberName , T value)
		{
			// value is boxed to object; only static members can be written.
			Set(t, null, memberName, value) ;
		}

		#endregion
		//------------------------------------------------------------------------------
		#region 메서드 접근 (메서드 이름 기반)

		/// <summary>
		/// 지정된 타입에 속한 비오버로드 메서드를 반환함
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="methodName">메서드 이름 (매개변수가 전혀 없거나 타입 명시 없이 단순히 (...)만 사용가능)</param>
		///
		/// <returns>메서드 정보</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodInfo FindMethod (Type t , string methodName)
		{
			// 멤버 목록을 얻어옴
			Dictionary<string, MethodInfo> memberDic = nameToMethodInType.GetOrNew(t) ;

			//////////////////////////////////////////////////////////////////////
			// 캐싱된 멤버를 얻어옴
			MethodInfo ret = memberDic.GetOrDefault(methodName) ;
			// GetMethod by name alone throws AmbiguousMatchException when more than one overload
			// shares the name, so overloaded methods need FindOverloadedMethod.
			if (ret != null)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// 얻어옴
			// static을 포함한 Public, Private에 대해 수행함
			ret = t.GetMethod(methodName, (BindingFlags) (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)) ;

			// 있으면 캐싱함
			if (ret != null)
				memberDic[methodName] = ret ;

			//////////////////////////////////////////////////////////////////////
			// 반환함
			return ret ;
		}

		/// <summary>
		/// 지정된 타입에 속한 비오버로드 메서드를 반환함
		/// </summary>
		/// <param name="obj">메서드를 소유하는 오브젝트</param>
		/// <param name="methodName">메서드 이름 (매개변수가 전혀 없거나 타입 명시 없이 단순히 (...)만 사용가능)</param>
		///
		/// <returns>메서드 정보</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodInfo FindMethod (object obj , string methodName)
		{
			// obj must be non-null since its runtime type is used for the lookup.
			return FindMethod(obj.GetType(), methodName) ;
		}

		/// <summary>
		/// 지정된 타입에 속한 비오버로드 메서드를 반환함
		/// </summary>
		/// <typeparam name="T">메서드가 소속된 타입</typeparam>
		/// <param name="methodName">메서드 이름 (매개변수가 전혀 없거나 타입 명시 없이 단순히 (...)만 사용가능)</param>
		///
		/// <returns>메서드 정보</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodInfo FindMethod<T> (string methodName)
		{
			// Looks up on typeof(T), not on any instance's runtime type.
			return FindMethod(typeof(T), methodName) ;
		}

		/// <summary>
		/// 지정된 타입에 속한 오버로드 메서드를 반환함
		/// </summary>
		/// <param name="t">메서드가 소속된 타입</param>
		/// <param name="methodName">
		/// 메서드 이름 (매개변수가 없는 경우를 나타내려면 (...) 사용, 매개변수를 명시하려면 "(param TYPE FULLNAME, ...)")
		/// Property라면 Get, Set으로 시작해야 하며, 타입이 요구되므로 public get/set으로 구분되어 있으므로 문제가 없을 것임
		/// </param>
		///
		/// <returns>메서드 정보</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodInfo FindOverloadedMethod (Type t , string methodName)
		{
			// 멤버 목록을 얻어옴
			Dictionary<string, MethodInfo> memberDic = nameToMethodInType.GetOrNew(t) ;

			//////////////////////////////////////////////////////////////////////
			// 캐싱된 메서드를 얻어옴
			MethodInfo ret = memberDic.GetOrDefault(methodName) ;
			// The cache key is the whole text including the parameter list, so "Foo(Int32)" and
			// "Foo(String)" are kept as separate entries in the same per-type dictionary that
			// FindMethod fills with bare names.
			if (ret != null)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// (..) 문자가 있는지 확인함
			int paramStart = methodName.IndexOf('(') ;
			// Only the first ')' counts; anything written after it is ignored when matching.
			int paramEnd = methodName.IndexOf(')') ;

			// (..) 문자가 없으면
			if (paramStart < 0 || paramEnd < 0)
				return null ;

			// 괄호 순서가 이상하면
			if (paramEnd < paramStart)
				return null ;

			// 메서드 이름을 얻어옴
			string innerMethodName = methodName.Substring(0, paramStart) ;

			// 매개변수 목록을 얻어옴
			string paramTypeStr = methodName.Substring(paramStart + 1, paramEnd - paramStart - 1) ;
			// Commas and spaces both split the list and empty pieces are dropped, so "Foo(Int32,
			// String)" gives ["Int32","String"] and "Foo()" gives an empty array, which matches
			// only parameterless methods.
			string[] paramTypeNames = paramTypeStr.Split(PARAM_SEPARATORS, StringSplitOptions.RemoveEmptyEntries) ;

			// 내부 메서드 이름으로 매개변수를 비교하며 찾음
			MethodInfo[] methods = t.GetMethods((BindingFlags) (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)) ;
			// The first method in GetMethods order whose name and parameters match is returned and
			// cached; later matches are never considered.
			foreach (MethodInfo method in methods)
			{
				// 이름이 맞지 않으면 건너뜀
				if (method.Name != innerMethodName)
					continue ;

				// 매개변수 비교함
				if (!CompareParameter(method, paramTypeNames))
					continue ;

				// 있으면 캐싱함
				memberDic[methodName] = method ;

				// 반환함
				return method ;
			}

			//////////////////////////////////////////////////////////////////////
			// 없으면
			return null ;
		}

		/// <summary>
		/// 지정된 타입에 속한 오버로드 메서드를 반환함
		/// </summary>
		/// <param name="t">메서드가 소속된 타입</param>
		/// <param name="methodName">
		/// Property라면 Get, Set으로 시작해야 하며, 타입이 요구되므로 public get/set으로 구분되어 있으므로 문제가 없을 것임
		/// </param>
		/// <param name="paramTypes">매개변수형</param>
		///
		/// <returns>메서드 정보</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MethodInfo FindOverloadedMethod (Type t , string methodName , params Type[] paramTypes)
		{
			// 멤버 목록을 얻어옴
			Dictionary<string, MethodInfo> memberDic = nameToMethodInType.GetOrNew(t) ;

			// 매개변수형을 포함한 캐싱 키
			string cacheKey = methodName + "(" + (paramTypes == null ? string.Empty : string.Join(", ", Array.ConvertAll(paramTypes, p => p == null ? string.Empty : p.FullName))) + ")" ;

			//////////////////////////////////////////////////////////////////////
			// 캐싱된 메서드를 얻어옴
			MethodInfo ret = memberDic.GetOrDefault(cacheKey) ;
			// The key uses FullName, e.g. "Foo" with int and string gives "Foo(System.Int32,
			// System.String)"; a null entry in paramTypes adds empty text at its position.
			if (ret != null)
				return ret ;

			//////////////////////////////////////////////////////////////////////
			// 내부 메서드 이름으로 매개변수를 비교하며 찾음
			MethodInfo[] methods = t.GetMethods((BindingFlags) (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)) ;
			// The first method in GetMethods order with this exact name and exact parameter types
			// wins and is cached under the FullName key.
			foreach (MethodInfo method in methods)
			{
				// 이름이 맞지 않으면 건너뜀
				if (method.Name != methodName)
					continue ;

				// 매개변수 비교함
				if (!CompareParameter(method, paramTypes))
					continue ;

				// 있으면 캐싱함
				memberDic[cacheKey] = method ;

				// 반환함
				return method ;
			}

			//////////////////////////////////////////////////////////////////////
			// 없으면
			return null ;
		}

		//////////////////////////////////////////////////
		// 메서드 호출

		/// <summary>
		/// 메서드 호출 (비오버로드 메서드)
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="obj">오브젝트 (null이면 비인스턴스 메서드)</param>
		/// <param name="methodName">메서드 명 (매개변수 없음을 나타낼 때 () 사용가능)</param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Invoke (Type t , object obj , string methodName , params object[] args)
		{
			// A '(' in methodName selects overload matching by parameter type names; without it
			// the bare name must be unique on t.
			return DoInvoke(t, obj, methodName, args) ;
		}

		/// <summary>
		/// 메서드 호출 (비오버로드 메서드)
		/// </summary>
		/// <param name="obj">오브젝트 (null이면 비인스턴스 메서드)</param>
		/// <param name="methodName">메서드 명 (매개변수 없음을 나타낼 때 () 사용가능)</param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Invoke (object obj , string methodName , params object[] args)
		{
			// obj must be non-null because its runtime type picks the method.
			return DoInvoke(obj.GetType(), obj, methodName, args) ;
		}

		/// <summary>
		/// 메서드 호출 (오버로드 메서드)
		/// </summary>
		/// <typeparam name="T">반환 타입</typeparam>
		/// <param name="obj">오브젝트 (null이면 비인스턴스 메서드)</param>
		/// <param name="methodName">메서드 명 (매개변수 없음을 나타낼 때 () 사용가능)</param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Invoke<T> (object obj , string methodName , params object[] args)
		{
			// The result is cast to T; a null result throws when T is a value type.
			return (T) DoInvoke(obj.GetType(), obj, methodName, args) ;
		}

		/// <summary>
		/// 메서드 호출 (비인스턴스 메서드)
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="methodName">
		/// 메서드 이름 (매개변수가 없는 경우를 나타내려면 (...) 사용, 매개변수를 명시하려면 "(param TYPE FULLNAME, ...)")
		/// Property라면 Get, Set으로 시작해야 하며, 타입이 요구되므로 public get/set으로 구분되어 있으므로 문제가 없을 것임
		/// </param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Invoke (Type t , string methodName , params object[] args)
		{
			// Passes a null target, so only static methods can be invoked this way.
			return DoInvoke(t, null, methodName, args) ;
		}

		/// <summary>
		/// 메서드 호출 (비인스턴스 메서드)
		/// </summary>
		/// <typeparam name="T">반환 타입</typeparam>
		/// <param name="t">타입</param>
		/// <param name="methodName">메서드 이름 (매개변수 없음을 나타낼 때 () 사용가능)</param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public T Invoke<T> (Type t , string methodName , params object[] args)
		{
			// Static call whose result is cast to T, which throws on a type mismatch.
			return (T) DoInvoke(t, null, methodName, args) ;
		}

		#endregion
		//------------------------------------------------------------------------------
		#region 헬퍼 메서드

		//////////////////////////////////////////////////
		// 멤버 접근

		/// <summary>
		/// 멤버 내용 반환
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		///
		/// <returns>멤버 인스턴스</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object Get (Type t , object obj , string memberName)
		{
			// 멤버 정보를 얻어옴
			MemberInfo info = FindMember(t, memberName) ;

			// 멤버가 없으면
			if (info == null)
				throw new Exception("No such member: " + t.FullName + "." + memberName) ;

			//////////////////////////////////////////////////////////////////////
			// 값 얻어옴
			return info.GetValue(obj) ;
		}

		/// <summary>
		/// 멤버 내용 변경
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="obj">오브젝트</param>
		/// <param name="memberName">멤버명</param>
		/// <param name="value">값</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Set (Type t , object obj , string memberName , object value)
		{
			// 멤버 정보를 얻어옴
			MemberInfo info = FindMember(t, memberName) ;

			// 멤버가 없으면
			if (info == null)
				throw new Exception("No such member: " + t.FullName + "." + memberName) ;

			//////////////////////////////////////////////////////////////////////
			// 값을 설정함
			info.SetValue(obj, value) ;
		}

		//////////////////////////////////////////////////
		// 메서드 호출

		/// <summary>
		/// 메서드 호출
		/// </summary>
		/// <param name="t">타입</param>
		/// <param name="obj">오브젝트</param>
		/// <param name="methodName">메서드 명</param>
		/// <param name="args">매개변수들</param>
		///
		/// <returns>메서드 호출 결과</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object DoInvoke (Type t , object obj , string methodName , object[] args)
		{
			// (..) 문자가 있는지 확인함
			bool unknownParamType = methodName.IndexOf('(') == -1 ;

			//////////////////////////////////////////////////////////////////////
			// 메서드를 얻어옴
			MethodInfo m = unknownParamType ? FindMethod(t, methodName) : FindOverloadedMethod(t, methodName) ;

			// 없으면
			if (m == null)
			{
				// 예외 발생
				throw new Exception("No such method: " + t.FullName + "." + methodName + (unknownParamType ? "()" : string.Empty)) ;
			}

			// obj must be null for a static method and an instance of t otherwise; args must match
			// the method's parameter count and types, or Invoke throws.
			return m.Invoke(obj, args) ;
		}

		//////////////////////////////////////////////////
		// 메서드 비교

		/// <summary>
		/// 지정된 메서드 매개변수형을 지정된 매개변수 타입명으로 바꾸어 비교해봄
		/// </summary>
		/// <param name="info">메서드 정보</param>
		/// <param name="paramTypeNames">매개변수형 목록</param>
		///
		/// <returns>비교 일치 여부</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CompareParameter (MethodInfo info , string[] paramTypeNames)
		{
			// 매개변수 목록을 얻어옴
			ParameterInfo[] paramInfos = info.GetParameters() ;

			// 매개변수 개수가 일치하지 않으면
			if (paramInfos.Length != paramTypeNames.Length)
				return false ;

			//////////////////////////////////////////////////////////////////////
			// 매개변수를 하나씩 순회함
			for (int i = 0 ; i < paramInfos.Length ; i++)
			{
				// 정보를 얻어옴
				ParameterInfo paramInfo = paramInfos[i] ;
				// Either spelling is accepted for each parameter: the short Type.Name such as
				// "Int32", or whatever GetCodableName(null) yields for the type.
				string paramTypeName = paramTypeNames[i] ;

				// 서로 다르면
				if (paramInfo.ParameterType.Name != paramTypeName &&
					paramInfo.ParameterType.GetCodableName(null) != paramTypeName)
					return false ;
			}

			//////////////////////////////////////////////////////////////////////
			// 서로 일치함
			return true ;
		}

		/// <summary>
		/// 지정된 메서드 매개변수형을 지정된 매개변수 타입 배열과 바꾸어 비교해봄
		/// </summary>
		/// <param name="info">메서드 정보</param>
		/// <param name="paramTypes">매개변수형 목록</param>
		///
		/// <returns>비교 일치 여부</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CompareParameter (MethodInfo info , Type[] paramTypes)
		{
			// 매개변수 목록을 얻어옴
			ParameterInfo[] paramInfos = info.GetParameters() ;

			// 매개변수 개수가 일치하지 않으면
			if (paramInfos.Length != paramTypes.Length)
				return false ;

			//////////////////////////////////////////////////////////////////////
			// 매개변수를 하나씩 순회함
			for (int i = 0 ; i < paramInfos.Length ; i++)
			{
				// 정보를 얻어옴
				ParameterInfo paramInfo = paramInfos[i] ;
				// This is exact type identity with no assignability, so passing a base class or
				// interface type does not match a parameter declared as a derived type.
				Type paramType = paramTypes[i] ;

				// 서로 다르면
				if (paramInfo.ParameterType != paramType)
					return false ;
			}

			//////////////////////////////////////////////////////////////////////
			// 서로 일치함
			return true ;
		}

		#endregion
	}
}
