// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material, dirty flags and callbacks, mesh built through OnPopulateMesh and the mesh modifiers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public interface IMeshModifier
    {
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        static Material s_DefaultUI;
        protected static Mesh s_Mesh;
        protected static VertexHelper s_VertexHelper = new VertexHelper();

        protected Material m_Material;
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        Vector4 m_RaycastPadding;

        [System.NonSerialized] RectTransform m_RectTransform;
        [System.NonSerialized] CanvasRenderer m_CanvasRenderer;
        [System.NonSerialized] Canvas m_Canvas;

        [System.NonSerialized] bool m_VertsDirty;
        [System.NonSerialized] bool m_MaterialDirty;

        protected UnityAction m_OnDirtyLayoutCallback;
        protected UnityAction m_OnDirtyVertsCallback;
        protected UnityAction m_OnDirtyMaterialCallback;

        protected Graphic() { }

        /// <summary>
        /// Unity takes this from Canvas.GetDefaultCanvasMaterial, but this stub builds its own
        /// material from the UI/Default shader and caches it.
        /// </summary>
        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default"));

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Vector4 raycastPadding { get => m_RaycastPadding; set => m_RaycastPadding = value; }

        protected bool useLegacyMeshGeneration { get; set; } = true;

        /// <summary>Draw order under the canvas: the index of this graphic in a depth-first walk of the canvas hierarchy.</summary>
        public int depth => canvas == null ? -1 : GraphicRegistry.DepthOf(this, canvas);

        public RectTransform rectTransform => m_RectTransform != null ? m_RectTransform : (m_RectTransform = transform as RectTransform ?? GetComponent<RectTransform>());

        public Canvas canvas
        {
            get
            {
                if (m_Canvas == null) CacheCanvas();
                return m_Canvas;
            }
        }

        void CacheCanvas()
        {
            m_Canvas = null;
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.isActiveAndEnabled)
                {
                    m_Canvas = c;
                    break;
                }
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>The material after every enabled IMaterialModifier on this object has had its turn.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                var currentMat = material;
                foreach (var component in GetComponents<Component>())
                {
                    if (component is IMaterialModifier modifier && (!(component is Behaviour b) || b.isActiveAndEnabled))
                        currentMat = modifier.GetModifiedMaterial(currentMat);
                }
                return currentMat;
            }
        }

        /// <summary>
        /// Unity's Graphic returns a plain white texture here. This stub gives null, so
        /// UpdateMaterial hands the CanvasRenderer no texture unless a subclass overrides this.
        /// </summary>
        public virtual Texture mainTexture => null;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            m_OnDirtyLayoutCallback?.Invoke();
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            m_OnDirtyVertsCallback?.Invoke();
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            m_OnDirtyMaterialCallback?.Invoke();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (!gameObject.activeInHierarchy) return;
            if (CanvasUpdateRegistry.IsRebuildingLayout())
                SetVerticesDirty();
            else
            {
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        protected override void OnBeforeTransformParentChanged()
        {
            GraphicRegistry.UnregisterGraphicForCanvas(canvas, this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            m_Canvas = null;
            if (!IsActive()) return;
            CacheCanvas();
            GraphicRegistry.RegisterGraphicForCanvas(canvas, this);
            SetAllDirty();
        }

        protected override void OnCanvasHierarchyChanged()
        {
            var currentCanvas = m_Canvas;
            m_Canvas = null;
            if (!IsActive()) return;
            CacheCanvas();
            if (currentCanvas != m_Canvas)
            {
                GraphicRegistry.UnregisterGraphicForCanvas(currentCanvas, this);
                GraphicRegistry.RegisterGraphicForCanvas(canvas, this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            CacheCanvas();
            GraphicRegistry.RegisterGraphicForCanvas(canvas, this);
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            GraphicRegistry.UnregisterGraphicForCanvas(canvas, this);
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (m_CanvasRenderer != null) m_CanvasRenderer.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            GraphicRegistry.UnregisterGraphicForCanvas(m_Canvas, this);
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            base.OnDestroy();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetAllDirty();
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            // Unity's Graphic.Rebuild also returns early when canvasRenderer.cull is set, which
            // leaves the dirty flags for a later frame. This stub rebuilds culled graphics too.
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        protected virtual void UpdateGeometry() => DoMeshGeneration();

        /// <summary>Builds the mesh: OnPopulateMesh, then every enabled IMeshModifier (BaseMeshEffect) on this object, then hands it to the CanvasRenderer.</summary>
        void DoMeshGeneration()
        {
            var rt = rectTransform;
            if (rt != null && rt.rect.width >= 0 && rt.rect.height >= 0)
                OnPopulateMesh(s_VertexHelper);
            else
                s_VertexHelper.Clear();

            foreach (var component in GetComponents<Component>())
                if (component is IMeshModifier modifier && (!(component is Behaviour b) || b.enabled))
                    modifier.ModifyMesh(s_VertexHelper);

            var mesh = workerMesh;
            s_VertexHelper.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
        }

        protected static Mesh workerMesh => s_Mesh ??= new Mesh();

        /// <summary>Default geometry: one quad over the rect in this graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void SetNativeSize() { }

        /// <summary>Whether this graphic takes the hit; the rect test and the ICanvasRaycastFilter checks are done by GraphicRaycaster.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;

        /// <summary>
        /// This stub always returns the plain rect. Unity snaps it to whole pixels through
        /// RectTransformUtility.PixelAdjustRect when a canvas that is not world space has
        /// pixelPerfect on.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect();

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            // Unity tweens the colour over duration, in scaled or unscaled time. This stub ignores
            // duration and ignoreTimeScale and sets the final colour at once.
            if (canvasRenderer == null || (!useRGB && !useAlpha)) return;
            var current = canvasRenderer.GetColor();
            var target = useRGB ? targetColor : new Color(current.r, current.g, current.b, targetColor.a);
            if (!useAlpha) target.a = current.a;
            canvasRenderer.SetColor(target);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        public void RegisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayoutCallback += action;
        public void UnregisterDirtyLayoutCallback(UnityAction action) => m_OnDirtyLayoutCallback -= action;
        public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback += action;
        public void UnregisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback -= action;
        public void RegisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterialCallback += action;
        public void UnregisterDirtyMaterialCallback(UnityAction action) => m_OnDirtyMaterialCallback -= action;

        Transform ICanvasElement.transform => transform;
    }

    public abstract class MaskableGraphic : Graphic, IMaterialModifier
    {
        bool m_IsMaskingGraphic;

        public bool isMaskingGraphic { get => m_IsMaskingGraphic; set => m_IsMaskingGraphic = value; }

        /// <summary>
        /// This stub returns the material unchanged. Unity's MaskableGraphic swaps in a stencil
        /// material when the graphic sits under a Mask.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    /// <summary>Which graphics stand under which canvas: what GraphicRaycaster tests.</summary>
    public static class GraphicRegistry
    {
        static readonly Dictionary<Canvas, List<Graphic>> s_Graphics = new Dictionary<Canvas, List<Graphic>>();
        static readonly List<Graphic> s_Empty = new List<Graphic>();

        public static void RegisterGraphicForCanvas(Canvas c, Graphic graphic)
        {
            if (c == null || graphic == null) return;
            if (!s_Graphics.TryGetValue(c, out var list)) s_Graphics[c] = list = new List<Graphic>();
            if (!list.Contains(graphic)) list.Add(graphic);
        }

        public static void UnregisterGraphicForCanvas(Canvas c, Graphic graphic)
        {
            if ((object)c == null || graphic == null) return;
            if (s_Graphics.TryGetValue(c, out var list))
            {
                list.Remove(graphic);
                if (list.Count == 0) s_Graphics.Remove(c);
            }
        }

        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            if (canvas != null && s_Graphics.TryGetValue(canvas, out var list))
            {
                list.RemoveAll(g => g == null);
                return list;
            }
            return s_Empty;
        }

        /// <summary>
        /// Unity reads a graphic's depth from CanvasRenderer.absoluteDepth. Here it is the count of
        /// transforms Walk visits before reaching the graphic, including inactive ones and ones
        /// that are not graphics, or -1 when the graphic is not under the canvas.
        /// </summary>
        internal static int DepthOf(Graphic graphic, Canvas canvas)
        {
            int index = 0;
            return Walk(canvas.transform, graphic.transform, ref index) ? index : -1;
        }

        static bool Walk(Transform node, Transform target, ref int index)
        {
            if (node == target) return true;
            index++;
            for (int i = 0; i < node.childCount; i++)
                if (Walk(node.GetChild(i), target, ref index)) return true;
            return false;
        }
    }
}
