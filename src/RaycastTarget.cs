using UnityEngine;
using UnityEngine.UI;

public class RaycastTarget : Graphic
{
	/// <summary>
	/// Color of the area's outline in the editor; the graphic itself draws nothing.
	/// </summary>
	public Color GizmoColor { get; set; }

	public RaycastTarget()
	{
		this.GizmoColor = new Color(0f, 1f, 0f, 0f);
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		// Emitting no vertices keeps the graphic invisible while raycasts still hit its rect.
		vh.Clear();
	}

	/// <summary>
	/// Empty override so material changes never trigger a rebuild.
	/// </summary>
	public override void SetMaterialDirty()
	{
	}
}
