/*
 * EditorOnlyVariables exposes two static settings that are read from and written to
 * EditorLocalPrefsAccess under fixed keys.
 */
using UnityEngine;
using System.Text;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class EditorOnlyVariables
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditorOnlyVariables() {
        }

		/// <summary>
		/// Defaults to true when the key has never been stored.
		/// </summary>
		static public bool WatchRuntimeAssemblySource {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return EditorLocalPrefsAccess.GetBool("WatchRuntimeAssemblySource", true); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { EditorLocalPrefsAccess.SetBool("WatchRuntimeAssemblySource", value); }
		}

        /// <summary>
        /// Defaults to an empty string when no name has been stored.
        /// </summary>
        static public string DevelopName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return EditorLocalPrefsAccess.GetString("EditorVariable_DeveloperName", string.Empty);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { EditorLocalPrefsAccess.SetString("EditorVariable_DeveloperName", value); }
        }
    }
}
