using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	/// <summary>
	/// Saves overwritten values on a stack per type so they can be restored later in reverse order.
	/// </summary>
	public static class Backup
	{
		/// <summary>
		/// Each closed type T gets its own static list, so saves of int and float never mix.
		/// </summary>
		private static class Storage<T>
		{
			public static List<T> Stack = new List<T>();
		}

		/// <summary>
		/// Pushes the old value, writes the override, and returns it; every Save must be matched by
		/// one Load of the same T.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Save<T>(ref T value, T overwrite) { Storage<T>.Stack.Add(value); value = overwrite; return value; }

		/// <summary>
		/// Restores the most recently saved value of this type, so nested overrides must be undone
		/// innermost first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T Load<T>(ref T value) { value = Storage<T>.Stack.RemoveLast(); return value; }
	}
}
