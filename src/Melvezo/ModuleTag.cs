/*
 * Walks a transform hierarchy depth-first and registers or unregisters the module named by each
 * ModuleTag found, skipping tags with an empty name.
 */
using UnityEngine;

namespace Melvezo
{
	[AddComponentMenu("SUF/View/ModuleTag")]
	public partial class ModuleTag : MonoBehaviour
	{
		// =========================================================================
		// Module Methods
		// =========================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void Register(Transform tr)
		{
			var cmp = tr.GetComponent<ModuleTag>();
			if (cmp != null && !cmp.ModuleName.IsNullOrEmpty())
				GameSystem.DynamicRegisterModule(cmp.ModuleName, ModulePriority.Default);

			// Parents register before their children; Unregister does the reverse, children first,
			// so modules are removed in the opposite order.
			for(int i = 0; i < tr.childCount; i++)
				Register(tr.GetChild(i));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void Unregister(Transform tr)
		{
			for (int i = 0; i < tr.childCount; i++)
				Unregister(tr.GetChild(i));

			var cmp = tr.GetComponent<ModuleTag>();
			if (cmp != null && !cmp.ModuleName.IsNullOrEmpty())
				GameSystem.DynamicUnregisterModule(cmp.ModuleName);
		}
	}
}
