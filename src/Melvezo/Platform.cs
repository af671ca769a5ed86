/*
 * Runs a platform-specific initializer found by name through reflection, with the platform name
 * fixed to Android.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class Platform
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		public Platform ()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void Initialize ()
		{
			Initialize ("Android");
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		static void Initialize (string platformName)
		{
			var name	= "Platform_" + platformName;
			// GetType with false returns null instead of throwing, so a missing Platform_Android
			// class just skips initialization; otherwise its public static Initialize is invoked
			// with no arguments.
			var type	= UnityAssembly.Script.GetType (name, false);

			if (type == null)	return;

			var mi		= type.GetMethod ("Initialize", BindingFlags.Public | BindingFlags.Static);

			mi.Invoke (null, TypeEx.ZERO_PARAMS_ARRAY);
		}
	}
}
