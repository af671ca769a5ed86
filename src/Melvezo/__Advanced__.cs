/*
 * Keeps per-thread pools of reusable objects and holds tagged values that convert between several
 * types. TlsPool and TlsPool<T> each allocate their own thread data slot, and GetInstance creates
 * a thread's Instance the first time that thread calls it, so each thread reuses only objects it
 * has despawned itself. Spawn takes an object back from the pool when one is there and otherwise
 * constructs a new one; Despawn returns an object to the pool. TlsSlot<T> wraps a slot that holds
 * one value per thread. Variant stores a bool, int, float, string or enum value under a Type tag,
 * converts on each read and write, and can assign itself to a field or property by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using JetBrains.Annotations;
using Debug = System.Diagnostics.Debug;
using DebuggerBrowsable = System.Diagnostics.DebuggerBrowsableAttribute;
using DebuggerBrowsableState = System.Diagnostics.DebuggerBrowsableState;



namespace Melvezo
{
	public class TlsPool
	{
		/// <summary>
		/// Holds one thread's pools, kept apart by type, and never touched by any other thread.
		/// </summary>
		public class Instance
		{
			/// <summary>
			/// Despawn files an object under its runtime type, so a Derived object is only handed
			/// out by Spawn&lt;Derived&gt;() and never by Spawn&lt;Base&gt;().
			/// </summary>
			private Dictionary<Type, List<object>> objMap;
			
			public Instance()
			{
				objMap = new Dictionary<Type, List<object>>();
			}
			
			public T Spawn<T>() where T : class, new()
			{
				var list = objMap.GetOrNew( typeof(T) );
				// The list is keyed by typeof(T), so the cast does not fail for objects stored by
				// Despawn.
				if ( list.Count > 0 ) return list.RemoveLast() as T;
				return new T();
			}
			
			public T SpawnIfCapable<T>() where T : class
			{
				var list = objMap.GetOrNew( typeof(T) );
				if ( list.Count > 0 ) return list.RemoveLast() as T;
				// Unlike Spawn, this never constructs an object, so T needs no parameterless
				// constructor and null means the pool is empty.
				return null;
			}
			
			public object Spawn( Type t )
			{
				var list = objMap.GetOrNew( t );
				if ( list.Count > 0 ) return list.RemoveLast();
				// Activator.CreateInstance throws when t has no public parameterless constructor.
				return Activator.CreateInstance( t );
			}
			
			public void Despawn( object obj )
			{
				var list = objMap.GetOrNew( obj.GetType() );
				// Calls to this check are compiled away unless SUF_DEBUG is defined, so in other
				// builds a double despawn puts the same object in the list twice and Spawn later
				// hands it out twice.
				DebugCheckDuplication( list, obj );
				list.Add( obj );
			}
			
			public void Clear()
			{
				// Empties only the calling thread's pools. Pools held by other threads stay as
				// they are.
				objMap.Clear();
			}
			
			
			
			[AssertionMethod]
			[System.Diagnostics.Conditional( "SUF_DEBUG" )]
			private void DebugCheckDuplication( List<object> pool, object obj )
			{
				// Contains is a linear scan, so in debug builds each despawn costs time in
				// proportion to the pool size.
				if ( pool.Contains( obj ) )
					throw new Exception( "Same object despawned again: " + obj.GetType() );
			}
		}
		
		
		
		/// <summary>
		/// Every TlsPool has its own slot, so two pools never share cached objects, even on the
		/// same thread.
		/// </summary>
		private LocalDataStoreSlot slot;
		
		
		
		public TlsPool()
		{
			slot = Thread.AllocateDataSlot();
		}
		
		public T Spawn<T>() where T : class, new()
		{
			return GetInstance().Spawn<T>();
		}
		
		public T SpawnIfCapable<T>() where T : class
		{
			return GetInstance().SpawnIfCapable<T>();
		}
		
		public object Spawn( Type t )
		{
			return GetInstance().Spawn( t );
		}
		
		public void Despawn( object obj )
		{
			GetInstance().Despawn( obj );
		}
		
		public void Clear()
		{
			GetInstance().Clear();
		}
		
		/// <summary>
		/// Thread.GetData returns null for a slot this thread has never set, which makes the first
		/// call on each thread create and store a fresh Instance.
		/// </summary>
		public Instance GetInstance()
		{
			var instance = Thread.GetData( slot ) as Instance;
			if ( instance == null )
			{
				instance = new Instance();
				Thread.SetData( slot, instance );
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Single-type version of TlsPool. Each thread's Instance is a plain list, with no lookup by
	/// type.
	/// </summary>
	public class TlsPool<T> where T : class, new()
	{
		public class Instance
		{
			private List<T> pool;
			
			/// <summary>
			/// The capacity only presizes the list. The list still grows past it as objects are
			/// despawned.
			/// </summary>
			public Instance( int initialCapacity )
			{
				pool = new List<T>( initialCapacity );
			}
			
			public T Spawn()
			{
				if ( pool.Count > 0 ) return pool.RemoveLast();
				return new T();
			}
			
			public T SpawnIfCapable()
			{
				if ( pool.Count > 0 ) return pool.RemoveLast();
				return null;
			}
			
			public void Despawn( T obj )
			{
				DebugCheckDuplication( obj );
				pool.Add( obj );
			}
			
			public void Clear()
			{
				pool.Clear();
			}
			
			
			
			[AssertionMethod]
			[System.Diagnostics.Conditional( "SUF_DEBUG" )]
			private void DebugCheckDuplication( T obj )
			{
				if ( pool.Contains( obj ) )
					throw new Exception( "Same object despawned again: " + obj.GetType() );
			}
		}
		
		
		
		private int initialCapacity;
		/// <summary>
		/// The slot is allocated when the pool is constructed, so each TlsPool&lt;T&gt; object has
		/// its own per-thread storage.
		/// </summary>
		private LocalDataStoreSlot slot = Thread.AllocateDataSlot();
		
		
		
		public T Spawn()
		{
			return GetInstance().Spawn();
		}
		
		public T SpawnIfCapable()
		{
			return GetInstance().SpawnIfCapable();
		}
		
		public void Despawn( T obj )
		{
			GetInstance().Despawn( obj );
		}
		
		public void Clear()
		{
			GetInstance().Clear();
		}
		
		public Instance GetInstance()
		{
			var instance = Thread.GetData( slot ) as Instance;
			if ( instance == null )
			{
				// Every thread's Instance is created with the same initialCapacity.
				instance = new Instance( initialCapacity );
				Thread.SetData( slot, instance );
			}
			return instance;
		}
	}
	
	
	#region Advanced Exts
	
	/// <summary>
	/// Stores one reference per thread in a slot of its own. Get returns null on a thread that has
	/// not called Set.
	/// </summary>
	public class TlsSlot<T> where T : class
	{
		private LocalDataStoreSlot slot;
		
		
		public TlsSlot()
		{
			slot = Thread.AllocateDataSlot();
		}
		
		public T Get()
		{
			return Thread.GetData( slot ) as T;
		}
		
		public void Set( T data )
		{
			Thread.SetData( slot, data );
		}
		
		/// <summary>
		/// The conversion reads the value for the calling thread, so the same TlsSlot can produce
		/// different results on different threads.
		/// </summary>
		public static implicit operator T( TlsSlot<T> slot )
		{
			return slot.Get();
		}
	}
	
	public partial class Variant
	{
		/// <summary>
		/// Selects which backing field holds the live value. Each getter and setter branches on it.
		/// </summary>
		public Type Type
		{
			get { return valueType; }
			private set { valueType = value; }
		}
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private Type valueType;
		
		public bool IsEnum { get { return Type.IsEnum; } }
		
		/// <summary>
		/// Getter rules: a nonzero int or float reads as true, and a string goes through
		/// IsBoolTrueString. Any other type reads as false.
		/// </summary>
		public bool BoolValue
		{
			get
			{
				if ( Type == typeof (bool) )
				{
					return boolValue;
				}
				else if ( Type == typeof (int) )
				{
					return intValue != 0;
				}
				else if ( Type == typeof (float) )
				{
					return floatValue != 0;
				}
				else if ( Type == typeof (string) )
				{
					return stringValue.IsBoolTrueString();
				}
				return false;
			}
			set
			{
				if ( Type == typeof (bool) )
				{
					boolValue = value;
				}
				else if ( Type == typeof (int) )
				{
					intValue = value ? 1 : 0;
				}
				else if ( Type == typeof (float) )
				{
					floatValue = value ? 1 : 0;
				}
				else if ( Type == typeof (string) )
				{
					stringValue = value ? "True" : "False";
				}
				else
				{
					enumValue = null;
				}
			}
		}
		private bool boolValue;
		
		/// <summary>
		/// Stricter than BoolValue: only a bool, or a string that passes IsBoolString, gives a
		/// value. An int 1 gives null.
		/// </summary>
		public bool? NBoolValue
		{
			get
			{
				if ( Type == typeof (bool) )
				{
					return boolValue;
				}
				else if ( Type == typeof (string) && stringValue.IsBoolString() )
				{
					return stringValue.IsBoolTrueString();
				}
				return null;
			}
		}
		
		public bool IsFormalBool
		{
			get { return NBoolValue.HasValue; }
		}
		
		public int IntValue
		{
			get
			{
				if ( Type == typeof (int) )
				{
					return intValue;
				}
				else if ( Type == typeof (bool) )
				{
					return boolValue ? 1 : 0;
				}
				else if ( Type == typeof (float) )
				{
					return (int) floatValue;
				}
				else if ( Type == typeof (string) )
				{
					return stringValue.ToInt();
				}
				return (int) enumValue;
			}
			set
			{
				if ( Type == typeof (int) )
				{
					intValue = value;
				}
				else if ( Type == typeof (bool) )
				{
					boolValue = value != 0;
				}
				else if ( Type == typeof (float) )
				{
					floatValue = value;
				}
				else if ( Type == typeof (string) )
				{
					stringValue = value.ToString();
				}
				else
				{
					enumValue = Enum.ToObject( Type, value );
				}
			}
		}
		private int intValue;
		
		/// <summary>
		/// A float is truncated, so 2.7 gives 2. A string must parse with int.TryParse, so "12"
		/// gives 12 and "1.5" gives null. A bool gives null.
		/// </summary>
		public int? NIntValue
		{
			get
			{
				if ( Type == typeof (int) )
				{
					return intValue;
				}
				else if ( Type == typeof (float) )
				{
					return (int) floatValue;
				}
				else if ( Type == typeof (string) )
				{
					int size;
					if ( int.TryParse( stringValue, out size ) )
						return size;
				}
				return null;
			}
		}
		
		public bool IsFormalInt
		{
			get { return NIntValue.HasValue; }
		}
		
		public float FloatValue
		{
			get
			{
				if ( Type == typeof (float) )
				{
					return floatValue;
				}
				else if ( Type == typeof (bool) )
				{
					return boolValue ? 1f : 0f;
				}
				else if ( Type == typeof (int) )
				{
					return intValue;
				}
				else if ( Type == typeof (string) )
				{
					return stringValue.ToFloat();
				}
				return 0f;
			}
			set
			{
				if ( Type == typeof (float) )
				{
					floatValue = value;
				}
				else if ( Type == typeof (bool) )
				{
					boolValue = value != 0f;
				}
				else if ( Type == typeof (int) )
				{
					intValue = (int) value;
				}
				else if ( Type == typeof (string) )
				{
					stringValue = value.ToString();
				}
				else
				{
					enumValue = null;
				}
			}
		}
		private float floatValue;
		
		/// <summary>
		/// An int widens, and a string must parse with float.TryParse. A bool or enum gives null.
		/// </summary>
		public float? NFloatValue
		{
			get
			{
				if ( Type == typeof (int) )
				{
					return intValue;
				}
				else if ( Type == typeof (float) )
				{
					return floatValue;
				}
				else if ( Type == typeof (string) )
				{
					float size;
					if ( float.TryParse( stringValue, out size ) )
						return size;
				}
				return null;
			}
		}
		
		public bool IsFormalFloat
		{
			get { return NFloatValue.HasValue; }
		}
		
		/// <summary>
		/// A bool comes out as "True" or "False", the same spellings the BoolValue setter writes
		/// into a string.
		/// </summary>
		public string StringValue
		{
			get
			{
				if ( Type == typeof (string) )
				{
					return stringValue;
				}
				else if ( Type == typeof (bool) )
				{
					return boolValue ? "True" : "False";
				}
				else if ( Type == typeof (int) )
				{
					return intValue.ToString();
				}
				else if ( Type == typeof (float) )
				{
					return floatValue.ToString();
				}
				else
				{
					return enumValue.ToString();
				}
			}
			set
			{
				if ( Type == typeof (string) )
				{
					stringValue = value;
				}
				else if ( Type == typeof (bool) )
				{
					boolValue = value.IsBoolTrueString();
				}
				else if ( Type == typeof (int) )
				{
					intValue = value.ToInt();
				}
				else if ( Type == typeof (float) )
				{
					floatValue = value.ToFloat();
				}
				else
				{
					enumValue = EnumEx.Parse( Type, value, false );
				}
			}
		}
		private string stringValue;
		
		public object EnumValue
		{
			get { return IsEnum ? enumValue : null; }
			set
			{
				if ( IsEnum )
				{
					enumValue = value;
				}
				else if ( Type == typeof (bool) )
				{
					boolValue = false;
				}
				else if ( Type == typeof (int) )
				{
					intValue = (int) value;
				}
				else if ( Type == typeof (float) )
				{
					floatValue = 0;
				}
				else
				{
					stringValue = value.ToString();
				}
			}
		}
		private object enumValue;
		
		public bool IsFormalEnum
		{
			get { return IsEnum; }
		}
		
		
		/// <summary>
		/// The checks run in order. Null matches none of the type tests and then throws at GetType,
		/// and unsupported types throw with their name.
		/// </summary>
		public static Variant Create( object objValue )
		{
			if ( objValue is bool )
				return new Variant( (bool) objValue );
			if ( objValue is int )
				return new Variant( (int) objValue );
			if ( objValue is float )
				return new Variant( (float) objValue );
			if ( objValue is string )
				return new Variant( (string) objValue );
			if ( objValue.GetType().IsEnum )
				return new Variant( objValue.GetType(), objValue );
			throw new Exception( "UnsupportedType: " + objValue.GetType().Name );
		}
		
		public static bool IsSupported( Type type )
		{
			return type == typeof (bool)
				   || type == typeof (int)
				   || type == typeof (float)
				   || type == typeof (string)
				   || type.IsEnum;
		}
		
		/// <summary>
		/// An enum value is returned as stored only when the enum type matches exactly. An int goes
		/// through Enum.ToObject, which does not check that the number is a defined member. A bool
		/// or float gives null.
		/// </summary>
		public object GetEnumValue( Type enumType )
		{
			if ( IsEnum && Type == enumType )
				return enumValue;
			if ( Type == typeof (bool) ) return null;
			if ( Type == typeof (int) ) return Enum.ToObject( enumType, intValue );
			if ( Type == typeof (float) ) return null;
			return EnumEx.Parse( enumType, stringValue, false );
		}
		
		/// <summary>
		/// Reads through the nullable getters, so a value is written only when it converts
		/// strictly. Otherwise the member is left unchanged and false is returned. Example: an int
		/// Variant aimed at a bool field gets null from NBoolValue, so false.
		/// </summary>
		public bool Set( object obj, MemberInfo memberInfo )
		{
			var type = memberInfo.GetFieldOrPropertyType();
			if ( type == null )
				return false;
			else if ( type == typeof (bool) )
			{
				var nBoolValue = this.NBoolValue;
				if ( !nBoolValue.HasValue )
					return false;
				memberInfo.SetValue( obj, nBoolValue.Value );
			}
			else if ( type == typeof (int) )
			{
				var nIntValue = this.NIntValue;
				if ( !nIntValue.HasValue )
					return false;
				memberInfo.SetValue( obj, nIntValue.Value );
			}
			else if ( type == typeof (float) )
			{
				var nFloatValue = this.NFloatValue;
				if ( !nFloatValue.HasValue )
					return false;
				memberInfo.SetValue( obj, nFloatValue.Value );
			}
			else if ( type == typeof (string) )
			{
				// A string member always receives StringValue, whatever the stored type.
				memberInfo.SetValue( obj, this.StringValue );
			}
			else if ( type.IsEnum )
			{
				var value = this.GetEnumValue( type );
				// Null here means the value could not be turned into this enum type, so the member
				// is left unchanged.
				if ( value == null )
					return false;
				memberInfo.SetValue( obj, value );
			}
			else
			{
				return false;
			}
			return true;
		}
	}
	
	#endregion
}
