// Stand-in for UnityEngine.UI.Image and RawImage: sprite/texture, image type and fill kept as set; quad geometry from the rect.
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Image", 11)]
    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        Sprite m_Sprite;
        Sprite m_OverrideSprite;
        Type m_Type = Type.Simple;
        bool m_PreserveAspect;
        FillMethod m_FillMethod = FillMethod.Radial360;
        float m_FillAmount = 1.0f;
        int m_FillOrigin;

        protected Image() { useLegacyMeshGeneration = false; }

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => activeSprite;
            set
            {
                if (m_OverrideSprite == value) return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;

        public Type type { get => m_Type; set { if (m_Type != value) { m_Type = value; SetVerticesDirty(); } } }
        public bool preserveAspect { get => m_PreserveAspect; set { if (m_PreserveAspect != value) { m_PreserveAspect = value; SetVerticesDirty(); } } }
        public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod != value) { m_FillMethod = value; SetVerticesDirty(); m_FillOrigin = 0; } } }
        public float fillAmount { get => m_FillAmount; set { var v = Mathf.Clamp01(value); if (m_FillAmount != v) { m_FillAmount = v; SetVerticesDirty(); } } }
        public int fillOrigin { get => m_FillOrigin; set { if (m_FillOrigin != value) { m_FillOrigin = value; SetVerticesDirty(); } } }

        public override Texture mainTexture
        {
            get
            {
                // With no sprite and no material texture this returns null. Unity's Image falls
                // back to its white texture in that case, so an untextured Image still renders as
                // a flat colored quad.
                if (activeSprite == null)
                    return material != null ? material.mainTexture : null;
                return activeSprite.texture;
            }
        }

        public override Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set => base.material = value;
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (activeSprite == null) return;
            var r = activeSprite.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
            SetAllDirty();
        }

        /// <summary>A quad over the rect (kept to the sprite's aspect when asked); Filled horizontal/vertical cut by fillAmount.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            var r = GetPixelAdjustedRect();
            if (m_PreserveAspect && activeSprite != null && activeSprite.rect.height > 0 && r.height > 0)
            {
                float spriteRatio = activeSprite.rect.width / activeSprite.rect.height;
                float rectRatio = r.width / r.height;
                if (spriteRatio > rectRatio)
                {
                    float oldHeight = r.height;
                    r.height = r.width / spriteRatio;
                    r.y += (oldHeight - r.height) * rectTransform.pivot.y;
                }
                else
                {
                    float oldWidth = r.width;
                    r.width = r.height * spriteRatio;
                    r.x += (oldWidth - r.width) * rectTransform.pivot.x;
                }
            }
            float x0 = r.x, y0 = r.y, x1 = r.x + r.width, y1 = r.y + r.height;
            float u0 = 0, v0 = 0, u1 = 1, v1 = 1;
            // Sliced and Tiled images are drawn here as one stretched quad, radial fill methods
            // draw the whole quad, and UVs span 0 to 1 of the whole texture. Unity builds
            // nine-slice, tiled and radial geometry and maps UVs to the sprite's own area of its
            // texture or atlas.
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount < 0.001f) return;
                if (m_FillMethod == FillMethod.Horizontal)
                {
                    if (m_FillOrigin == 1) { x0 = x1 - (x1 - x0) * m_FillAmount; u0 = 1 - m_FillAmount; }
                    else { x1 = x0 + (x1 - x0) * m_FillAmount; u1 = m_FillAmount; }
                }
                else if (m_FillMethod == FillMethod.Vertical)
                {
                    if (m_FillOrigin == 1) { y0 = y1 - (y1 - y0) * m_FillAmount; v0 = 1 - m_FillAmount; }
                    else { y1 = y0 + (y1 - y0) * m_FillAmount; v1 = m_FillAmount; }
                }
            }
            Color32 color32 = color;
            toFill.AddVert(new Vector3(x0, y0), color32, new Vector2(u0, v0));
            toFill.AddVert(new Vector3(x0, y1), color32, new Vector2(u0, v1));
            toFill.AddVert(new Vector3(x1, y1), color32, new Vector2(u1, v1));
            toFill.AddVert(new Vector3(x1, y0), color32, new Vector2(u1, v0));
            toFill.AddTriangle(0, 1, 2);
            toFill.AddTriangle(2, 3, 0);
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Min size is 0 here, and preferred size is the sprite's pixel rect as it is. Unity
        /// divides by the image's pixelsPerUnit, and for Sliced and Tiled it uses the sprite's
        /// border size for both min and preferred.
        /// </summary>
        public virtual float minWidth => 0;
        public virtual float preferredWidth => activeSprite == null ? 0 : activeSprite.rect.width;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => activeSprite == null ? 0 : activeSprite.rect.height;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        /// <summary>
        /// Every point counts as a hit here. Unity tests the sprite's alpha at the point when
        /// alphaHitTestMinimumThreshold is above zero.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    [AddComponentMenu("UI/Raw Image", 12)]
    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { useLegacyMeshGeneration = false; }

        public override Texture mainTexture
        {
            get
            {
                // This returns null when neither a texture nor a material texture is set. Unity's
                // RawImage falls back to the white texture.
                if (m_Texture == null)
                    return material != null ? material.mainTexture : null;
                return m_Texture;
            }
        }

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value) return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set
            {
                if (m_UVRect == value) return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        public override void SetNativeSize()
        {
            var tex = mainTexture;
            if (tex == null) return;
            int w = Mathf.RoundToInt(tex.width * uvRect.width);
            int h = Mathf.RoundToInt(tex.height * uvRect.height);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 color32 = color;
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(m_UVRect.xMin, m_UVRect.yMin));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(m_UVRect.xMin, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(m_UVRect.xMax, m_UVRect.yMax));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(m_UVRect.xMax, m_UVRect.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
