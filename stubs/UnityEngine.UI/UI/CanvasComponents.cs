// Stand-in for UnityEngine.UI.GraphicRaycaster and CanvasScaler: pointer hits on the graphics of a canvas; the canvas scale factor from the screen size.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("Event/Graphic Raycaster")]
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        bool m_IgnoreReversedGraphics = true;
        BlockingObjects m_BlockingObjects = BlockingObjects.None;
        protected LayerMask m_BlockingMask;
        [System.NonSerialized] Canvas m_Canvas;

        protected GraphicRaycaster() { }

        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;
        public override int renderOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;

        public bool ignoreReversedGraphics { get => m_IgnoreReversedGraphics; set => m_IgnoreReversedGraphics = value; }
        public BlockingObjects blockingObjects { get => m_BlockingObjects; set => m_BlockingObjects = value; }
        public LayerMask blockingMask { get => m_BlockingMask; set => m_BlockingMask = value; }

        Canvas canvas => m_Canvas != null ? m_Canvas : (m_Canvas = GetComponent<Canvas>());

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null) return null;
                var renderMode = c.renderMode;
                if (renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        /// <summary>Every raycast-target graphic of the canvas whose rect holds the point and whose filters accept it, front-most first.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // This stub never reads ignoreReversedGraphics, blockingObjects or blockingMask.
            // Unity's GraphicRaycaster uses them to skip graphics that face away from the camera
            // and hits that lie behind 2D or 3D physics objects.
            if (canvas == null) return;
            var graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
            if (graphics.Count == 0) return;
            var cam = eventCamera;
            var hits = new List<(Graphic graphic, int depth)>();
            foreach (var graphic in graphics)
            {
                if (graphic.rectTransform == null || !graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.canvasRenderer.cull) continue;
                if (!UIGeometry.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam, graphic.raycastPadding)) continue;
                int depth = graphic.depth;
                if (depth == -1) continue;
                if (!PassesFilters(graphic, eventData.position, cam)) continue;
                if (graphic.Raycast(eventData.position, cam)) hits.Add((graphic, depth));
            }
            hits.Sort((g1, g2) => g2.depth.CompareTo(g1.depth));
            foreach (var (go, depth) in hits)
            {
                // Here distance is the graphic's offset along the camera's forward axis. Unity
                // instead intersects the pointer ray with the graphic's own plane and skips
                // graphics whose distance comes out negative.
                float distance = 0;
                if (cam != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
                    distance = Vector3.Dot(go.transform.position - cam.transform.position, cam.transform.forward);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder,
                    worldPosition = go.transform.position
                });
            }
        }

        /// <summary>ICanvasRaycastFilter components from the graphic up the hierarchy (CanvasGroup.blocksRaycasts, masks, image hit tests).</summary>
        static bool PassesFilters(Graphic graphic, Vector2 sp, Camera cam)
        {
            bool continueTraversal = true;
            for (var t = graphic.transform; t != null && continueTraversal; t = t.parent)
            {
                foreach (var component in t.GetComponents<Component>())
                {
                    if (component is Behaviour b && !b.enabled) continue;
                    if (component is Canvas c && c.overrideSorting) continueTraversal = false;
                    if (!(component is ICanvasRaycastFilter filter)) continue;
                    bool raycastValid = true;
                    if (component is CanvasGroup group)
                    {
                        if (!group.enabled) continue;
                        // Here a CanvasGroup with ignoreParentGroups ends the walk once this
                        // transform is done. In Unity it only stops the CanvasGroups further up
                        // from being asked, and masks and other filters above are still checked.
                        if (group.ignoreParentGroups) continueTraversal = false;
                        raycastValid = filter.IsRaycastLocationValid(sp, cam);
                    }
                    else
                        raycastValid = filter.IsRaycastLocationValid(sp, cam);
                    if (!raycastValid) return false;
                }
            }
            return true;
        }
    }

    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    [AddComponentMenu("Layout/Canvas Scaler", 101)]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        protected float m_ReferencePixelsPerUnit = 100;
        protected float m_ScaleFactor = 1;
        protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        protected float m_MatchWidthOrHeight;
        protected Unit m_PhysicalUnit = Unit.Points;
        protected float m_FallbackScreenDPI = 96;
        protected float m_DefaultSpriteDPI = 96;
        protected float m_DynamicPixelsPerUnit = 1;

        [System.NonSerialized] Canvas m_Canvas;
        [System.NonSerialized] float m_PrevScaleFactor = 1;
        [System.NonSerialized] float m_PrevReferencePixelsPerUnit = 100;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set { m_ReferencePixelsPerUnit = value; Handle(); } }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                m_ReferenceResolution = value;
                const float k_MinimumResolution = 0.00001f;
                if (m_ReferenceResolution.x > -k_MinimumResolution && m_ReferenceResolution.x < k_MinimumResolution) m_ReferenceResolution.x = k_MinimumResolution * Mathf.Sign(m_ReferenceResolution.x);
                if (m_ReferenceResolution.y > -k_MinimumResolution && m_ReferenceResolution.y < k_MinimumResolution) m_ReferenceResolution.y = k_MinimumResolution * Mathf.Sign(m_ReferenceResolution.y);
                Handle();
            }
        }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }
        public Unit physicalUnit { get => m_PhysicalUnit; set => m_PhysicalUnit = value; }
        public float fallbackScreenDPI { get => m_FallbackScreenDPI; set => m_FallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set => m_DefaultSpriteDPI = Mathf.Max(1, value); }
        public float dynamicPixelsPerUnit { get => m_DynamicPixelsPerUnit; set => m_DynamicPixelsPerUnit = value; }

        protected CanvasScaler() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Canvas = GetComponent<Canvas>();
            Handle();
        }

        protected override void OnDisable()
        {
            SetScaleFactor(1);
            SetReferencePixelsPerUnit(100);
            base.OnDisable();
        }

        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            if (m_Canvas == null || !m_Canvas.isRootCanvas) return;
            if (m_Canvas.renderMode == RenderMode.WorldSpace)
            {
                HandleWorldCanvas();
                return;
            }
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: HandleConstantPixelSize(); break;
                case ScaleMode.ScaleWithScreenSize: HandleScaleWithScreenSize(); break;
                case ScaleMode.ConstantPhysicalSize: HandleConstantPhysicalSize(); break;
            }
        }

        protected virtual void HandleWorldCanvas()
        {
            SetScaleFactor(m_DynamicPixelsPerUnit);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPixelSize()
        {
            SetScaleFactor(m_ScaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        /// <summary>Scale factor from screen size against the reference resolution, by match mode (log-space blend for MatchWidthOrHeight).</summary>
        protected virtual void HandleScaleWithScreenSize()
        {
            var screenSize = new Vector2(Screen.width, Screen.height);
            float scale = 0;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                    float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, 2);
                    float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, 2);
                    float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                    scale = Mathf.Pow(2, logWeightedAverage);
                    break;
                case ScreenMatchMode.Expand:
                    scale = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                case ScreenMatchMode.Shrink:
                    scale = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
            }
            if (float.IsNaN(scale) || float.IsInfinity(scale) || scale <= 0) scale = 1;
            SetScaleFactor(scale);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPhysicalSize()
        {
            float currentDpi = Screen.dpi;
            float dpi = currentDpi == 0 ? m_FallbackScreenDPI : currentDpi;
            float targetDPI = 1;
            switch (m_PhysicalUnit)
            {
                case Unit.Centimeters: targetDPI = 2.54f; break;
                case Unit.Millimeters: targetDPI = 25.4f; break;
                case Unit.Inches: targetDPI = 1; break;
                case Unit.Points: targetDPI = 72; break;
                case Unit.Picas: targetDPI = 6; break;
            }
            SetScaleFactor(dpi / targetDPI);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDPI / m_DefaultSpriteDPI);
        }

        protected void SetScaleFactor(float scaleFactor)
        {
            if (scaleFactor == m_PrevScaleFactor || m_Canvas == null) return;
            m_Canvas.scaleFactor = scaleFactor;
            m_PrevScaleFactor = scaleFactor;
        }

        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
        {
            if (referencePixelsPerUnit == m_PrevReferencePixelsPerUnit || m_Canvas == null) return;
            m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
            m_PrevReferencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}
