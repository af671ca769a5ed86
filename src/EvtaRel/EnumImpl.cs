using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
	/// <summary>
	/// 기존 enum 대신 사용할 수 있는 class입니다.<br/>
	/// 단, DAO 구현 범위 밖에서 이 타입의 파서는 직접 구현해야합니다.<br/>
	/// 따라서 다른 곳에서 사용하고자 할 때는 이 타입의 사용을 주의해야 합니다.
	/// </summary>
	/// <typeparam name="T">파생 클래스 자신의 타입으로 대체합니다. ex) class SampleEnumClass : EnumImpl&lt;SampleEnumClass&gt;</typeparam>
	public abstract class EnumImpl<T> : ICustomKeyType, ICustomFieldType<string> where T : EnumImpl<T>
	{
		private readonly string name;
		public string RawValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return name;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return name;
		}

		public static IEnumerable<T> Values
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Order follows the dictionary, which is not a documented declaration order.
				return instances.Values.Cast<T>();
			}
		}

		/// <summary>
		/// Static per closed generic type, so each derived enum class has its own table.
		/// </summary>
		private static readonly Dictionary<string, EnumImpl<T>> instances = new Dictionary<string, EnumImpl<T>>();
		protected EnumImpl(string name) { this.name = name; instances[name] = this; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T FromRawValue(string strValue)
		{
			EnumImpl<T> ret;
			// Unknown names throw instead of returning null; call HasValue first when input may be
			// invalid.
			if (!instances.TryGetValue(strValue, out ret))
			{
				string errMsg = string.Format("{0} 에 없는 값을 변환하려고 시도: [{1}]", typeof(T).Name, strValue);
				throw new ArgumentException(errMsg);
			}

			return ret as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasValue(string strValue)
		{
			return instances.ContainsKey(strValue);
		}

		/// <summary>
		/// static 변수를 이 메서드가 포함된 static 함수에서 초기화할 때,<br/>
		/// 이 변수에 접근하려면 이 메서드가 먼저 호출되어야 합니다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Init()
		{
			// Forces the derived type's static constructor to run so its instances are registered
			// before lookups.
			var t = typeof(T);

			// Initializing derived class: EnumImpl 를 상속한 파생 클래스를 강제로 초기화
			// note: Type.TypeInitializer 를 쓰려면 닷넷 프레임워크 버전을 높여야 합니다.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
		}
	}
}
