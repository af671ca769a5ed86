/*
 * Dispatches reflection helpers on a MemberInfo by testing it as a field, then a property, then,
 * where it applies, a method, and forwards to the matching typed API or to the type-specific
 * DumpString overloads. IsStatic, GetValue and SetValue throw for member kinds they do not cover.
 * GetFieldOrPropertyType returns null and DumpString returns descriptive text instead of throwing.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class MemberInfoExtMethod
	{
		#region IsStatic

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsStatic(this System.Reflection.MemberInfo m)
		{
			System.Reflection.FieldInfo f = m as System.Reflection.FieldInfo;
			if(f != null)
				return f.IsStatic;

			System.Reflection.PropertyInfo p = m as System.Reflection.PropertyInfo;
			if(p != null)
			{
				// A property has no static flag of its own, so it is read from the getter, or from
				// the setter when the property is write-only; the true argument lets non-public
				// accessors count.
				System.Reflection.MethodInfo info = p.CanRead ? p.GetGetMethod(true) : p.GetSetMethod(true);
				return info.IsStatic;
			}


			System.Reflection.MethodInfo method = m as System.Reflection.MethodInfo;
			if(method != null)
				return method.IsStatic;


			throw new Exception("MemberInfoExtMethod.IsStatic(): Unknown type: " + m.DumpString());
		}
		#endregion


		#region IsDeclaredOn

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsDeclaredOn(this System.Reflection.MemberInfo info, System.Type type)
		{
			// This is an exact match only: an inherited member reports its base class as
			// DeclaringType, so passing the derived type gives false.
			return info.DeclaringType == type;
		}
		#endregion

		#region extends MemberInfo for Attribute Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasAttribute<TAttribute>(this System.Reflection.MemberInfo info, bool inherit = false)
		{
			return info.IsDefined(typeof(TAttribute), inherit);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasAttribute(this System.Reflection.MemberInfo info, System.Type t, bool inherit = false)
		{
			return info.IsDefined(t, inherit);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TAttribute GetAttribute<TAttribute>(this System.Reflection.MemberInfo info, bool inherit = false)
			where TAttribute : System.Attribute
		{
			var attributes = info.GetCustomAttributes(typeof(TAttribute), inherit);
			// When several attributes of that type are present, only the first one reflection
			// returns is used; if there are none, the result is null.
			return (attributes.Length == 0) ? null : (attributes[0] as TAttribute);
		}

		#endregion

		#region Get/SetValue

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetValue(this System.Reflection.MemberInfo info, object target)
		{
			var pi = info as System.Reflection.FieldInfo;
			if(pi != null)
				return pi.GetValue(target);

			var pr = info as System.Reflection.PropertyInfo;
			// The null index array reads a non-indexed property; for static fields or properties
			// the target may be null.
			if(pr != null)
				return pr.GetValue(target, null);

			throw new Exception("MemberInfoExtMethod.GetValue(): Can't get the value: " + target.GetType().Name + "." + info.Name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetValue(this System.Reflection.MemberInfo info, object target, object value)
		{
			var fi = info as System.Reflection.FieldInfo;
			if(fi != null)
			{
				fi.SetValue(target, value);
				return;
			}

			var pr = info as System.Reflection.PropertyInfo;
			if(pr != null)
			{
				pr.SetValue(target, value, null);
				return;
			}

			throw new Exception("MemberInfoExtMethod.SetValue(): Can't set the value: " + info.DumpString());
		}
		#endregion

		#region GetFieldOrPropertyType

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Type GetFieldOrPropertyType(this System.Reflection.MemberInfo info)
		{
			var fi = info as System.Reflection.FieldInfo;
			if(fi != null)
				return fi.FieldType;

			var pi = info as System.Reflection.PropertyInfo;
			if(pi != null)
				return pi.PropertyType;


			return null; // unknown
		}
		#endregion


		#region DumpString

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DumpString(this System.Reflection.MemberInfo info)
		{
			// The casts make overload resolution pick the FieldInfo, PropertyInfo and MethodInfo
			// overloads; calling DumpString on the MemberInfo itself would resolve back to this
			// method and recurse.
			var fi = info as System.Reflection.FieldInfo;
			if(fi != null)
				return fi.DumpString();

			var pi = info as System.Reflection.PropertyInfo;
			if(pi != null)
				return pi.DumpString();

			var mi = info as System.Reflection.MethodInfo;
			if(mi != null)
				return mi.DumpString();

			return "DumpString(): Unknown Type: " + info.GetType().Name;
		}
		#endregion
	}
}
