/*
 * Keeps a static stack of earlier values of RenderTexture.active so a caller can switch the active
 * render target and restore it later. Each PushActive needs a matching PopActive, in reverse
 * order.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public class RenderTextureEx
	{
		/// <summary>
		/// The stack is shared by all callers, and its last element is the next texture to restore.
		/// A null entry is stored when no texture was active.
		/// </summary>
		private static List<RenderTexture> rts = new List<RenderTexture>();
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RenderTextureEx(){ }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RenderTexture PushActive(RenderTexture newActiveRt)
		{
			RenderTexture active = RenderTexture.active;
			rts.Add(active);
			RenderTexture.active = newActiveRt;
			return active;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RenderTexture PopActive()
		{
			// Reactivates the most recently pushed texture and returns it, not the texture it
			// replaces.
			RenderTexture renderTexture = rts.RemoveLast<RenderTexture>();
			RenderTexture.active = renderTexture;
			return renderTexture;
		}
	}
}
