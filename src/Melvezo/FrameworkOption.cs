/*
 * Holds framework-wide static flags, with DebugMode set once in the static constructor.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class FrameworkOption
	{
		public static bool CordAwareDispatch;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		static bool debugMode;

		[MethodImpl (MethodImplOptions.NoInlining)]
		static FrameworkOption ()
		{
			DetectDebugMode ();
		}

		public static bool DebugMode
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				return debugMode;
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			private set
			{
				debugMode = value;
			}
		}

		/// <summary>
		/// Conditional on SUF_DEBUG, so without that symbol the call in the static constructor is
		/// dropped at compile time and DebugMode stays false.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Conditional ("SUF_DEBUG")]
		static void DetectDebugMode ()
		{
			DebugMode = true;
		}
	}
}
