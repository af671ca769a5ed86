/*
 * Replaces a Simple-type Image's mesh with a single quad whose four corners carry their own
 * serialized colours, so the vertex colours blend into a gradient across the rect.
 */
namespace ZenviRen.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public partial class GradientQuad : BaseMeshEffect
	{
		[SerializeField] private Color32 BottomLeft;
		[SerializeField] private Color32 BottomRight;
		[SerializeField] private Color32 TopLeft;
		[SerializeField] private Color32 TopRight;
		Image image;
		RectTransform rectTransform;

		protected override void OnEnable()
		{
			base.OnEnable();

			image = gameObject.GetComponent<Image>();
			rectTransform = gameObject.GetComponent<RectTransform>();
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			// Sliced, tiled and filled images keep their own mesh untouched.
			if (image.type != Image.Type.Simple)
				return;

			vh.Clear();

			// After Clear this index is zero, so the triangles below refer to the four corners
			// added next.
			int index = vh.currentVertCount;

			Vector3[] corners = new Vector3[4];
			rectTransform.GetLocalCorners(corners);

			// GetLocalCorners returns bottom-left, top-left, top-right and bottom-right, matching
			// the colour and UV order here; triangles 0-1-2 and 2-3-0 split the quad.
			vh.AddVert(corners[0], BottomLeft, new Vector2(0f, 0f));
			vh.AddVert(corners[1], TopLeft, new Vector2(0f, 1f));
			vh.AddVert(corners[2], TopRight, new Vector2(1f, 1f));
			vh.AddVert(corners[3], BottomRight, new Vector2(1f, 0f));

			vh.AddTriangle(index, index + 1, index + 2);
			vh.AddTriangle(index + 2, index + 3, index);
		}
	}
}
