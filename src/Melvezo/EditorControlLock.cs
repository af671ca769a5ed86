/*
 * Static switches that turn the single EditorControlLock object on, off or to its opposite state,
 * and do nothing when no such object is loaded.
 */
using System.Linq;
using UnityEngine;

namespace Melvezo
{
	[ExecuteInEditMode]
	[AddComponentMenu("SUF/Editor/EditorControlLock")]
	public partial class EditorControlLock : MonoBehaviour
	{
		/// <summary>
		/// Searches all loaded objects, inactive ones included, and reuses the result once found;
		/// SingleOrDefault throws if two or more exist, and a null result means the search runs
		/// again on the next access.
		/// </summary>
		static Melvezo.EditorControlLock Instance
			=> instance ?? (instance = Resources.FindObjectsOfTypeAll<Melvezo.EditorControlLock>().SingleOrDefault());

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Activate(bool active)
		{
			if (Instance == null) return;
			Instance.SetActive(active);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ToggleActive()
		{
			if (Instance == null) return;
			Instance.SetActive(!Instance.gameObject.activeSelf);
		}
	}
}
