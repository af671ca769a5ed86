/*
 * Ties a module's registration to this object's lifetime: Awake registers ModuleName with default
 * priority and OnDestroy unregisters it, both skipped when the name is empty.
 */
using UnityEngine;

namespace Melvezo
{
	[AddComponentMenu("SUF/View/ModuleSetup")]
	public partial class ModuleSetup : MonoBehaviour
	{
		// =====================================================================
		// Event Methods
		// =====================================================================
		//
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Awake()
		{
			if (ModuleName.IsNullOrEmpty())
				return;
			// Registration before GameSystem is initialized is refused with an error, so the
			// module stays unregistered for this object.
			if (GameSystem.IsInitialized == false)
			{
				Debug.LogError("ModuleSetup.Awake(): GameSystem not initialized.");
				return;
			}

			GameSystem.DynamicRegisterModule(ModuleName, ModulePriority.Default);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnDestroy()
		{
			if (ModuleName.IsNullOrEmpty())
				return;

			GameSystem.DynamicUnregisterModule(ModuleName);
		}
	}
}
