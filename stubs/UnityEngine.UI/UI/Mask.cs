// Stand-in for UnityEngine.UI.Mask and RectMask2D: settings kept; a masking rect clips raycasts to itself.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates Unity's Mask and RectMask2D: settings are kept and raycasts outside the rect are
    /// rejected, but nothing is masked.
    /// </summary>
    [AddComponentMenu("UI/Mask", 13)]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class Mask : UIBehaviour, ICanvasRaycastFilter, IMaterialModifier
    {
        bool m_ShowMaskGraphic = true;
        [System.NonSerialized] Graphic m_Graphic;

        public RectTransform rectTransform => transform as RectTransform;

        public bool showMaskGraphic
        {
            get => m_ShowMaskGraphic;
            set
            {
                if (m_ShowMaskGraphic == value) return;
                m_ShowMaskGraphic = value;
                if (graphic != null) graphic.SetMaterialDirty();
            }
        }

        public Graphic graphic => m_Graphic != null ? m_Graphic : (m_Graphic = GetComponent<Graphic>());

        protected Mask() { }

        public virtual bool MaskEnabled() => IsActive() && graphic != null;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
            {
                graphic.SetMaterialDirty();
                if (graphic is MaskableGraphic mg) mg.isMaskingGraphic = true;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (graphic != null)
            {
                graphic.SetMaterialDirty();
                if (graphic is MaskableGraphic mg) mg.isMaskingGraphic = false;
            }
        }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            return UIGeometry.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }

        /// <summary>
        /// Unlike Unity, which returns a stencil material while masking, this stub returns the
        /// input.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    [AddComponentMenu("UI/Rect Mask 2D", 14)]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour, ICanvasRaycastFilter
    {
        Vector4 m_Padding;
        Vector2Int m_Softness;

        public Vector4 padding { get => m_Padding; set => m_Padding = value; }
        public Vector2Int softness { get => m_Softness; set => m_Softness = new Vector2Int(Mathf.Max(0, value.x), Mathf.Max(0, value.y)); }
        public Rect canvasRect => rectTransform.rect;
        public RectTransform rectTransform => transform as RectTransform;

        protected RectMask2D() { }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            return UIGeometry.RectangleContainsScreenPoint(rectTransform, sp, eventCamera, m_Padding);
        }

        /// <summary>
        /// Empty here; Unity clips child graphics to the rect.
        /// </summary>
        public void PerformClipping() { }
    }
}
