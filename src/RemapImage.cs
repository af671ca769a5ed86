/*
 * Rewrites the UVs of the Image on the same object so its sprite is zoomed by Scale and shifted by
 * Offset, with optional native-size, custom-view-size and crop-edge modes. OnEnable caches the
 * RectTransform and finds or adds the Image, and ModifyMesh relies on both. When regenerateVerts
 * is set, ModifyMesh first replaces the mesh with one quad spanning UVs 0..1. ProcessRemap then
 * scales and offsets every vertex UV. Each property setter stores its value and marks the vertices
 * dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

public class RemapImage : ResizableImage
{
	[SerializeField]
	private bool useNativeSize;

	[SerializeField]
	private bool useCustomViewSize;

	[SerializeField]
	private bool regenerateVerts;

	[SerializeField]
	private bool useCropEdge;

	[SerializeField]
	private Vector2 customViewSize;

	[SerializeField]
	private Vector2 offset;

	[SerializeField]
	private Vector2 scale;

	private Image image;

	private RectTransform rectTransform;

	private List<UIVertex> verts = new List<UIVertex>();

	/// <summary>
	/// Powers of two from 1 to 4096, searched by GetPotRatio for the smallest one at or above a
	/// texture dimension.
	/// </summary>
	private static int[] pots = new int[13] { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096 };

	public bool UseNativeSize
	{
		get
		{
			return useNativeSize;
		}
		set
		{
			useNativeSize = value;
			SetVerticesDirty();
		}
	}

	public bool UseCustomViewSize
	{
		get
		{
			return useCustomViewSize;
		}
		set
		{
			useCustomViewSize = value;
			SetVerticesDirty();
		}
	}

	public bool UseCropEdge
	{
		get
		{
			return useCropEdge;
		}
		set
		{
			useCropEdge = value;
			SetVerticesDirty();
		}
	}

	public Vector2 CustomViewSize
	{
		get
		{
			return customViewSize;
		}
		set
		{
			customViewSize = value;
			SetVerticesDirty();
		}
	}

	public override Vector2 Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
			SetVerticesDirty();
		}
	}

	public override Vector2 Scale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
			SetVerticesDirty();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		rectTransform = base.transform as RectTransform;
		InitImage();
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}
		if (!(image.overrideSprite == null))
		{
			// On hardware with restricted NPOT support, a mipmapped texture switches this effect
			// to a regenerated quad, and regenerateVerts stays true afterwards.
			if (SystemInfo.npotSupport == NPOTSupport.Restricted && image.overrideSprite.texture.mipmapCount > 1)
			{
				regenerateVerts = true;
			}
			if (regenerateVerts)
			{
				vh.Clear();
				Vector2 size = rectTransform.rect.size;
				Vector3 quadOrigin = -Vector3.Scale(size, rectTransform.pivot);
				// With crop edge, the quad takes the sprite's pixel size times scale, and its
				// origin is placed from the pivot after removing twice the offset.
				if (useCropEdge)
				{
					size = Vector2.Scale(scale, image.overrideSprite.rect.size);
					quadOrigin = -Vector3.Scale(size - offset * 2f, rectTransform.pivot);
				}
				// Corners go bottom-left, top-left, top-right, bottom-right with UVs at the
				// matching 0..1 corners, and the two triangles below cover the quad.
				vh.AddVert(quadOrigin + new Vector3(0, 0), image.color, new Vector2(0f, 0f));
				vh.AddVert(quadOrigin + new Vector3(0, size.y), image.color, new Vector2(0f, 1f));
				vh.AddVert(quadOrigin + new Vector3(size.x, size.y), image.color, new Vector2(1f, 1f));
				vh.AddVert(quadOrigin + new Vector3(size.x, 0), image.color, new Vector2(1f, 0f));
				vh.AddTriangle(0, 1, 2);
				vh.AddTriangle(2, 3, 0);
			}
			// The stream comes back as a flat triangle list, which is why it is re-added with
			// AddUIVertexTriangleStream after clearing.
			vh.GetUIVertexStream(verts);
			if (verts.Count != 0)
			{
				ProcessRemap();
				vh.Clear();
				vh.AddUIVertexTriangleStream(verts);
			}
		}
	}

	private void InitImage()
	{
		if (image == null || image.transform != base.transform)
		{
			image = this.GetOrAddComponent<Image>();
		}
	}

	private Vector2 GetPotRatio(Vector2 textureSize)
	{
		// Each axis is divided by the first power of two not below it, so a width of 100 gives
		// 100/128 = 0.78125; First throws if a dimension exceeds 4096.
		return new Vector2(textureSize.x / (float)pots.First((int v) => v >= textureSize.x || textureSize.x.Approximately(v)), textureSize.y / (float)pots.First((int v) => v >= textureSize.y || textureSize.y.Approximately(v)));
	}

	/// <summary>
	/// Scales each UV about the origin, then adds one shared offset. Example with scale (2,2), a
	/// 100x100 sprite and view, and zero offset: uvScale is 0.5, pixelOffset is -50, uvPerPixel is
	/// -0.005 and uvOffset is 0.25, so UVs 0..1 become 0.25..0.75 and the centre half of the sprite
	/// fills the rect.
	/// </summary>
	private void ProcessRemap()
	{
		Vector2 spriteSize = image.overrideSprite.rect.size;
		Vector2 size;
		if (useCustomViewSize)
		{
			size = customViewSize;
		}
		else
		{
			size = rectTransform.rect.size;
		}
		Vector2 uvScale = new Vector2(1f / scale.x, 1f / scale.y);
		Vector2 pixelOffset = -(Vector2.Scale(spriteSize, scale) - spriteSize) / 2f;
		if (SystemInfo.npotSupport == NPOTSupport.Restricted && image.overrideSprite.texture.mipmapCount > 1)
		{
			// Shrinks UVs to the part of the texture the sprite uses once the texture is padded up
			// to a power-of-two size.
			uvScale.Scale(GetPotRatio(spriteSize));
		}
		if (useCropEdge)
		{
			size = Vector2.Scale(scale, image.overrideSprite.rect.size);
			pixelOffset = -(Vector2.Scale(spriteSize, scale) - spriteSize + offset * 2f) / 2f;
		}
		// Native size scales UVs by view size over sprite size so the sprite keeps its pixel size,
		// and recentres it by half the size difference.
		if (useNativeSize && !spriteSize.Approximately(size))
		{
			uvScale.Scale(new Vector2(size.x / spriteSize.x, size.y / spriteSize.y));
			pixelOffset += (size - spriteSize) / 2f;
		}
		// A negative UV step per view pixel turns the pixel offsets into a UV shift.
		Vector2 uvPerPixel = -new Vector2(uvScale.x / size.x, uvScale.y / size.y);
		Vector2 uvOffset = Vector2.Scale(uvPerPixel, offset + pixelOffset);
		for (int i = 0; i < verts.Count; i++)
		{
			UIVertex vertex = verts[i];
			vertex.uv0.Scale(uvScale);
			vertex.uv0 += uvOffset;
			verts[i] = vertex;
		}
	}

	private void SetVerticesDirty()
	{
		GraphicEx.SetVerticesDirty(base.graphic);
	}
}
