using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;


[ExecuteInEditMode]
public partial class MaskedImage : ResizableImage, IMaterialModifier
{
	#region Privates

	[SerializeField]
	private Image image;

	[SerializeField]
	private Vector2 imageScale = Vector2.one;

	[SerializeField]
	private Vector2 maskOffset = Vector2.zero;


	private RectTransform rectTransform;

	private Vector4 maskArea;

	protected Material material;

	private static List<Material> materialPool = new List<Material>();

	#endregion


	#region Properties

	public Texture2D MaskTexture
	{
		get => maskTexture;
		set {
			maskTexture = value;
			SetMaterialDirty();
		}
	}

	public Texture2D AdditiveMaskTexture
	{
		get => additiveMaskTexture;
		set {
			additiveMaskTexture = value;
			SetMaterialDirty();
		}
	}

	private Texture2D TransparentTexture
	{
		get {
			if (transparentTexture == null)
			{
				transparentTexture = new Texture2D(1, 1, TextureFormat.Alpha8, false);
				transparentTexture.SetPixel(1, 1, new Color(0, 0, 0, 0));
				transparentTexture.Apply();
			}

			return transparentTexture;
		}
	}

	public override Vector2 Offset
	{
		get => maskOffset;
		set {
			#if UNITY_EDITOR
			if (!Application.isPlaying)
			{
				maskOffset = value;
			}
			else
			#endif
			{
				maskOffset = value;
				SetVerticesDirty();
			}

			SetMaterialDirty();
		}
	}

	public override Vector2 Scale
	{
		get => imageScale;
		set {
			imageScale = value;
			SetVerticesDirty();
		}
	}

	#endregion




	protected override void OnEnable()
	{
		#if UNITY_EDITOR
		if (!Application.isPlaying)
		{
			return;
		}
		#endif

		base.OnEnable();

		rectTransform = (RectTransform)transform;
		InitImage();
		SetMaterialDirty();
	}


	protected override void OnDisable()
	{
		base.OnDisable();

		DespawnMaterial(ref material);
	}





	public override void ModifyMesh(VertexHelper vh)
	{
		#if UNITY_EDITOR
		if (!Application.isPlaying)
		{
			return;
		}
		#endif

		if (!IsActive())
		{
			return;
		}


		if (image.overrideSprite == null)
		{
			return;
		}

		vh.Clear();


		Sprite overrideSprite = image.overrideSprite;
		Vector2[] overrideSpriteVert = overrideSprite.vertices;
		Vector2[] overrideSpriteUV = overrideSprite.uv;
		ushort[] overrideSpriteTri = overrideSprite.triangles;

		Vector2 imageScaleBase = imageScale * 100;

		Vector2 pivot = -Vector2.Scale(rectTransform.rect.size, rectTransform.pivot - new Vector2(0.5f, 0.5f)) + maskOffset;
		for (int i = 0; i < overrideSpriteVert.Length; i++)
		{
			vh.AddVert((Vector3)(Vector2.Scale(overrideSpriteVert[i], imageScaleBase) + pivot), image.color, overrideSpriteUV[i]);
		}

		for (int i = 0; i < overrideSpriteTri.Length; i += 3)
		{
			vh.AddTriangle(overrideSpriteTri[i], overrideSpriteTri[i + 1], overrideSpriteTri[i + 2]);
		}


		Vector2 size = rectTransform.rect.size;
		Vector2 uvSize = overrideSprite.rect.size;

		Vector2 imgSize = Vector2.Scale(uvSize, imageScale);

		Vector2 uv = new Vector2(size.x / uvSize.x, size.y / uvSize.y);
		float maskMinU = (uv.x * -0.5f) / imageScale.x + 0.5f;
		float maskMinV = (uv.y * -0.5f) / imageScale.y + 0.5f;
		float maskMaxU = uv.x * 0.5f / imageScale.x + 0.5f;
		float maskMaxV = uv.y * 0.5f / imageScale.y + 0.5f;
		float maskOffsetU = -maskOffset.x / imgSize.x;
		float maskOffsetV = -maskOffset.y / imgSize.y;

		maskArea.x = maskMinU + maskOffsetU;
		maskArea.y = maskMinV + maskOffsetV;
		maskArea.z = maskMaxU + maskOffsetU;
		maskArea.w = maskMaxV + maskOffsetV;
	}


	public virtual Material GetModifiedMaterial(Material baseMaterial)
	{
		if (!IsActive())
		{
			return baseMaterial;
		}

		if (material == null)
		{
			material = SpawnMaterial();
		}

		material.CopyPropertiesFromMaterial(baseMaterial);

		if (!baseMaterial.HasProperty("_SrcBlend"))
		{
			material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
		}
		if (!baseMaterial.HasProperty("_SrcBlend"))
		{
			material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
		}

		material.SetTexture("_MaskTex", maskTexture);
		material.SetTexture("_AdditiveMaskTex", additiveMaskTexture != null ? additiveMaskTexture : TransparentTexture);
		material.SetVector("_MaskAreaUV", maskArea);

		return material;
	}




	private void InitImage()
	{
		if (image == null || image.transform != transform)
		{
			image = ComponentExtMethod.GetOrAddComponent<Image>(this);
		}

		image.type = Image.Type.Simple;

		#if UNITY_EDITOR
		if (Application.isPlaying)
		#endif
		{
			image.hideFlags = HideFlags.NotEditable;
		}
	}

	private void SetMaterialDirty()
	{
		if (IsDestroyed())
		{
			return;
		}

		GraphicEx.SetMaterialDirty(graphic);
	}

	private void SetVerticesDirty()
	{
		if (IsDestroyed())
		{
			return;
		}

		GraphicEx.SetVerticesDirty(graphic);
	}





	protected virtual Material SpawnMaterial()
	{
		if (materialPool.Count > 0)
		{
			return materialPool.RemoveLast();
		}

		Shader shader = BundleResources.Load<Shader>("Shaders/Hidden-UI-Masked");

		Material _material = new Material(shader);
		_material.name = "Masked Image Material";
		_material.hideFlags = HideFlags.HideAndDontSave;

		return _material;
	}

	protected virtual void DespawnMaterial(ref Material mat)
	{
		if (mat)
		{
			materialPool.Add(mat);
			mat = null;
		}
	}
}
