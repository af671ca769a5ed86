/*
 * Turns a Simple Image on the same GameObject into a repeating tiled fill by rewriting the UVs of
 * its mesh. OnEnable finds or adds the Image and locks it to Simple. ModifyMesh then replaces that
 * Image's six-vertex stream with UVs from GenerateTiledSpriteForWrapModeRepeat, but only when the
 * sprite's texture uses Repeat wrap mode. The property setters and Update mark the graphic dirty
 * so the UVs are rebuilt.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Melvezo;

[DisallowMultipleComponent]
[AddComponentMenu("UI/Tile Image")]
[ExecuteInEditMode]
public class TileImage : BaseMeshEffect
{
	[SerializeField]
	private Image image;

	[SerializeField]
	private Vector2 tileOrigin;

	[SerializeField]
	private Vector2 tilePivot;

	[SerializeField]
	private Vector2 tileScale;

	[SerializeField]
	private bool ignoreRotation;

	private RectTransform rectTransform;

	/// <summary>
	/// Vertex stream reused by every ModifyMesh call; GenerateTiledSpriteForWrapModeRepeat edits it
	/// in place before it is written back.
	/// </summary>
	private List<UIVertex> verts = new List<UIVertex>();

	/// <summary>
	/// Rotation at the last rebuild, which Update compares against.
	/// </summary>
	private Quaternion prevRotation;

	public Sprite Sprite
	{
		get
		{
			return image.sprite;
		}
		set
		{
			image.sprite = value;
			SetVerticesDirty();
		}
	}

	public Color Color
	{
		get
		{
			return image.color;
		}
		set
		{
			image.color = value;
			SetVerticesDirty();
		}
	}

	public Material Material
	{
		get
		{
			return image.material;
		}
		set
		{
			image.material = value;
			SetMaterialDirty();
		}
	}

	public Vector2 TileOrigin
	{
		get
		{
			return tileOrigin;
		}
		set
		{
			tileOrigin = value;
			SetVerticesDirty();
		}
	}

	public Vector2 TilePivot
	{
		get
		{
			return tilePivot;
		}
		set
		{
			tilePivot = value;
			SetVerticesDirty();
		}
	}

	public Vector2 TileScale
	{
		get
		{
			return tileScale;
		}
		set
		{
			tileScale = value;
			SetVerticesDirty();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		rectTransform = (RectTransform)transform;
		InitImage();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Clears the NotEditable flag that InitImage set, so the Image can be edited again while
		// this effect is off.
		image.hideFlags = HideFlags.None;
	}

	[Melvezo.UnityHandler]
	private void Update()
	{
		// The UVs are counter-rotated only when ignoreRotation is set, so only then does a
		// rotation change need a rebuild.
		if (ignoreRotation && prevRotation != rectTransform.rotation)
		{
			prevRotation = rectTransform.rotation;
			SetVerticesDirty();
		}
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}
		if (image.overrideSprite == null)
		{
			return;
		}
		if (image.overrideSprite.texture.wrapMode != TextureWrapMode.Repeat)
		{
			return;
		}
		vh.GetUIVertexStream(verts);
		if (verts.Count == 0)
		{
			return;
		}
		// A Simple image yields two triangles, which is six vertices; any other count is logged
		// and the mesh is left as it was.
		if (verts.Count != 6)
		{
			Debug.LogWarning("The image type may not be 'Simple'");
		}
		else
		{
			vh.Clear();
			GenerateTiledSpriteForWrapModeRepeat();
			vh.AddUIVertexTriangleStream(verts);
		}
	}

	private void InitImage()
	{
		if (image == null)
		{
			image = this.GetOrAddComponent<Image>();
		}
		else if (image.transform != transform)
		{
			image = this.GetOrAddComponent<Image>();
		}
		// Forced to Simple so that ModifyMesh gets the six-vertex stream it expects.
		image.type = Image.Type.Simple;
		image.hideFlags = HideFlags.NotEditable;
	}

	private void GenerateTiledSpriteForWrapModeRepeat()
	{
		Vector2 rectSize = rectTransform.rect.size;
		// Multiplying x by width over height makes one UV unit span the rect height on both axes.
		// This comes before the rotation, so turning the UVs does not shear the tiles.
		float aspect = rectSize.x / rectSize.y;
		for (int i = 0; i < verts.Count; i++)
		{
			UIVertex vertex = verts[i];
			vertex.uv0 = vertex.uv0 - tileOrigin;
			vertex.uv0.x *= aspect;
			verts[i] = vertex;
		}
		if (ignoreRotation)
		{
			Quaternion rotation = Quaternion.Euler(0f, 0f, rectTransform.localRotation.eulerAngles.z);
			// The pivot lies between the first and third stream vertices, weighted by tileOrigin.
			// The UVs are turned by the rect's local z angle so the tiling keeps its on-screen
			// angle as the rect rotates.
			float pivotX = Mathf.Lerp(verts[0].uv0.x, verts[2].uv0.x, tileOrigin.x);
			float pivotY = Mathf.Lerp(verts[0].uv0.y, verts[2].uv0.y, tileOrigin.y);
			Vector2 rotationPivot = new Vector2(pivotX, pivotY);
			for (int j = 0; j < verts.Count; j++)
			{
				UIVertex vertex = verts[j];
				vertex.uv0 = vertex.uv0 - rotationPivot;
				vertex.uv0 = (Vector2)(rotation * (Vector3)vertex.uv0);
				vertex.uv0 = vertex.uv0 + rotationPivot;
				verts[j] = vertex;
			}
		}
		Rect spriteRect = image.overrideSprite.rect;
		Vector2 tileSize = Vector2.Scale(spriteRect.size, tileScale);
		// Example: a 200x100 rect, a 50x50 sprite, tileScale (1,1), zero origin and pivot, and UVs
		// 0..1. After the aspect step x runs 0..2. The scale (2,2) then gives 0..4 by 0..2, which
		// is four tiles across and two down.
		Vector2 tileUVScale = new Vector2(rectSize.y / tileSize.x, rectSize.y / tileSize.y);
		for (int k = 0; k < verts.Count; k++)
		{
			UIVertex vertex = verts[k];
			vertex.uv0.Scale(tileUVScale);
			// tilePivot shifts the pattern by tile units after scaling.
			vertex.uv0 = vertex.uv0 + tilePivot;
			verts[k] = vertex;
		}
	}

	private void SetVerticesDirty()
	{
		GraphicEx.SetVerticesDirty(graphic);
	}

	private void SetMaterialDirty()
	{
		GraphicEx.SetMaterialDirty(graphic);
	}
}
