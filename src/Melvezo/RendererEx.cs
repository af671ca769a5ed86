/*
 * Static helpers that set the material, sorting order or sorting layer on a Transform's Renderer.
 * The recursive variants walk every descendant depth-first, updating each parent before its
 * children. SetMaterial and SetSharedMaterial log an error when the Transform has no Renderer. The
 * other helpers skip such nodes silently and still descend into their children.
 */
namespace Melvezo
{
	using global::System;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public static class RendererEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetMaterial(Transform tr, Material mat)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.material = mat;
				return;
			}
			// Reached only when the Transform has no Renderer. Nothing is changed, and the name
			// returned by GetFullName is logged.
			Debug.LogError("RendererEx.SetMaterial(): No Renderer Component: " + tr.GetFullName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetSharedMaterial(Transform tr, Material mat)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sharedMaterial = mat;
				return;
			}
			Debug.LogError("RendererEx.SetSharedMaterial(): No Renderer Component: " + tr.GetFullName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetSharedMaterialRecursive(Transform tr, Material mat)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sharedMaterial = mat;
			}
			// Recursion goes one call deeper per hierarchy level, and children are visited in
			// index order.
			for (int i = 0; i < tr.childCount; i++)
			{
				Transform child = tr.GetChild(i);
				SetSharedMaterialRecursive(child, mat);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetOrderRecursive(Transform tr, int order)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sortingOrder = order;
			}
			for (int i = 0; i < tr.childCount; i++)
			{
				Transform child = tr.GetChild(i);
				SetOrderRecursive(child, order);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLayerRecursive(Transform tr, string layerName)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (renderer != null)
			{
				// This is the renderer's sorting layer, looked up by name, not the GameObject's
				// layer.
				renderer.sortingLayerName = layerName;
			}
			for (int i = 0; i < tr.childCount; i++)
			{
				Transform child = tr.GetChild(i);
				SetLayerRecursive(child, layerName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetOrderFromZ(Transform tr, float multiplier)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			if (!(renderer == null))
			{
				// The int cast truncates toward zero. For example, z = 2.7 with multiplier 10
				// gives 27, and z = -0.35 gives -3. With a positive multiplier, larger z gets a
				// higher sorting order.
				renderer.sortingOrder = (int)(tr.position.z * multiplier);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetOrderFromZRecursive(Transform tr, float multiplier)
		{
			Renderer renderer = tr.GetComponent<Renderer>();
			int i = 0;
			if (renderer != null)
			{
				// Uses world-space position.z, so each child is ordered by its own world z rather
				// than by an offset from its parent.
				renderer.sortingOrder = (int)(tr.position.z * multiplier);
			}
			for (; i < tr.childCount; i++)
			{
				Transform child = tr.GetChild(i);
				RendererEx.SetOrderFromZRecursive(child, multiplier);
			}
		}
	}
}
