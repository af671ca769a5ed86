/*
 * Outlines a rectangle for Unity gizmo drawing as four Gizmos.DrawLine calls on a plane of
 * constant z, using the rectangle's left, right, top and bottom edges.
 */
namespace Melvezo
{
	using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::UnityEngine;

	public class GizmosEx
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GizmosEx(){ }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DrawRect(RectF rect, float z)
		{
			Vector3 topLeft = new Vector3(rect.left, rect.top, z);
			Vector3 bottomLeft = new Vector3(rect.left, rect.bottom, z);
			Vector3 topRight = new Vector3(rect.right, rect.top, z);
			Vector3 bottomRight = new Vector3(rect.right, rect.bottom, z);
			// The edges chain corner to corner and end back at topLeft, so the outline is closed.
			Gizmos.DrawLine(topLeft, topRight);
			Gizmos.DrawLine(topRight, bottomRight);
			Gizmos.DrawLine(bottomRight, bottomLeft);
			Gizmos.DrawLine(bottomLeft, topLeft);
		}
	}
}
