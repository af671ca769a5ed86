/*
 * Reads a property's static and virtual traits from one of its accessors and formats the property
 * as a signature line such as "int Ns.Foo.Count {get; set; }", with "static " placed before the
 * type.
 */
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class PropertyInfoExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsStatic(this System.Reflection.PropertyInfo info)
		{
			// The getter is preferred and a write-only property falls back to its setter; the true
			// argument lets non-public accessors count.
			System.Reflection.MethodInfo method = (info.CanRead) ? info.GetGetMethod(true) : info.GetSetMethod(true);
			return method.IsStatic;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsVirtual(this System.Reflection.PropertyInfo info)
		{
			System.Reflection.MethodInfo method = (info.CanRead) ? info.GetGetMethod(true) : info.GetSetMethod(true);
			return method.IsVirtual;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DumpString(this System.Reflection.PropertyInfo info)
		{
			var sb = new StringBuilder();

			// definition
			if(IsStatic(info)) sb.Append("static ");
			sb.Append(info.PropertyType.GetCodableName());
			sb.Append(' ');

			// declared on
			sb.Append(info.DeclaringType.GetCodableName());
			sb.Append('.');

			// name
			sb.Append(info.Name);

			// {get; set; }
			sb.Append(" {");
			if(info.CanRead) sb.Append("get; ");
			if(info.CanWrite) sb.Append("set; ");
			sb.Append('}');

			return sb.ToString();
		}
	}
}
