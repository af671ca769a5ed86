/*
 * Builds a one-line field description: the field type, an optional "static " marker, the declaring
 * type and the name, with both types written by GetCodableName, e.g. "int static Ns.Foo.count".
 */
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class FieldInfoExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DumpString(this System.Reflection.FieldInfo info)
		{
			var sb = new StringBuilder();

			// definition
			sb.Append(info.FieldType.GetCodableName());
			sb.Append(' ');

			// static?
			if(info.IsStatic)
				sb.Append("static ");

			// declared on
			sb.Append(info.DeclaringType.GetCodableName());
			sb.Append('.');

			// name
			sb.Append(info.Name);

			return sb.ToString();
		}
	}
}
