using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public static class AssemblyExtMethod
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetLocationSafe(this Assembly assembly)
		{
			try
			{
				// Location throws NotSupportedException for dynamic assemblies; null is returned
				// for those instead.
				return assembly.Location;
			}
			catch(System.NotSupportedException)
			{
				// dynamic assembly는 Invalid 될 수 있으므로, safe하게 얻어냅니다.
				return null;
			}
		}
	}
}
