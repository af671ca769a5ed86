/*
 * Renders a method as a one-line signature: an optional "static ", the return type, the declaring
 * type and the name, then the parameter types only, comma-separated, e.g. "static void
 * Ns.Util.Log(string, int)".
 */
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class MethodInfoExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DumpString(this MethodInfo info)
		{
			var sb = new StringBuilder();

			// static?
			if (info.IsStatic)
				sb.Append("static ");

			// return type
			sb.Append(info.ReturnType.GetCodableName());
			sb.Append(' ');

			// declard type. functionname
			sb.Append(info.DeclaringType.GetCodableName());
			sb.Append('.');
			sb.Append(info.Name);
			sb.Append('(');

			// parameters
			var param = info.GetParameters();
			for (var i = 0; i < param.Length; ++i)
			{
				var p = param[i];

				// The separator goes only before the second and later parameters, so no trailing
				// comma remains.
				if (i != 0) sb.Append(", ");
				sb.Append(p.ParameterType.GetCodableName());
			}
			sb.Append(')');

			return sb.ToString();
		}
	}
}
