/*
 * Shears a UI graphic's mesh: each vertex moves along x by its y times Horizontal and along y by
 * its x times Vertical, and the mesh is rebuilt from the triangle stream.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System.Runtime.CompilerServices;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("UI/Skew Effect")]
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class SkewEffect : BaseMeshEffect
	{
		public float Horizontal = 0;
		public float Vertical = 0;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			vh.GetUIVertexStream(verts);

			for (int i = 0; i < verts.Count; ++i)
			{
				UIVertex vert = verts[i];
				vert.position.x += verts[i].position.y * this.Horizontal;
				// Both offsets read the unmodified verts[i], so the vertical shear uses the
				// original x and not the already shifted one.
				vert.position.y += verts[i].position.x * this.Vertical;
				verts[i] = vert;
			}

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}

        private List<UIVertex> verts = new List<UIVertex>();
    }
}
