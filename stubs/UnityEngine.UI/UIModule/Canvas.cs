// Stand-in for Unity's UI module (UnityEngine.Canvas, CanvasGroup, CanvasRenderer, UIVertex, RenderMode): plain render settings kept as set; a root overlay canvas covers the screen; canvases run the UI rebuild queue once a frame.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        float m_ScaleFactor = 1f;
        int m_SortingOrder;
        bool m_OverrideSorting;

        public RenderMode renderMode { get => isRootCanvas ? m_RenderMode : rootCanvas.renderMode; set { m_RenderMode = value; FitToScreen(); } }
        public bool isRootCanvas => ParentCanvas() == null;
        public float scaleFactor { get => isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; set { m_ScaleFactor = value > 0 ? value : 1f; FitToScreen(); } }
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public int renderOrder { get; internal set; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => (isRootCanvas || m_OverrideSorting) ? m_SortingOrder : ParentCanvas().sortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var c = ParentCanvas(); c != null; c = c.ParentCanvas()) root = c;
                return root;
            }
        }

        Canvas ParentCanvas()
        {
            for (var t = transform.parent; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }

        /// <summary>A root screen-space canvas covers the screen: screen size / scale factor; overlay: centred on the screen, scaled by the
        /// factor; camera: planeDistance in front of worldCamera, facing it, scaled to fill its view.</summary>
        void FitToScreen()
        {
            if (!isRootCanvas || m_RenderMode == RenderMode.WorldSpace) return;
            if (!(transform is RectTransform rt)) return;
            var size = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            if (rt.sizeDelta != size || rt.anchorMin != rt.anchorMax) { rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f); rt.sizeDelta = size; }
            var cam = worldCamera;
            float s = m_ScaleFactor;
            Vector3 pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                s = worldHeight / size.y;
                pos = cam.transform.position + cam.transform.forward * planeDistance;
                if (rt.rotation != cam.transform.rotation) rt.rotation = cam.transform.rotation;
            }
            var scale = new Vector3(s, s, s);
            if (rt.localScale != scale) rt.localScale = scale;
            if (rt.position != pos) rt.position = pos;
        }

        static readonly List<Canvas> s_Canvases = new List<Canvas>();
        static readonly System.Action s_FrameHook = FrameUpdate;

        public Canvas()
        {
            s_Canvases.Add(this);
            EnsureFrameHook();
        }

        /// <summary>The UI's per-frame work runs as a frame hook of the stand-in player (after Update, before LateUpdate).</summary>
        internal static void EnsureFrameHook() => UnityStandIn.Engine.AddFrameHook(s_FrameHook, 1000);

        /// <summary>Once a frame: root canvases fitted to the screen, then the queued layout and graphic rebuilds.</summary>
        static void FrameUpdate()
        {
            s_Canvases.RemoveAll(c => c == null);
            foreach (var c in s_Canvases.ToArray())
                if (c.isActiveAndEnabled) c.FitToScreen();
            RunUpdate(false);
        }

        static void RunUpdate(bool force)
        {
            CanvasUpdateRegistry.Update(force);
        }

        public static void ForceUpdateCanvases() => RunUpdate(true);
    }

    [AddComponentMenu("Layout/Canvas Group")]
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
    }

    /// <summary>What a graphic hands over for drawing: colour, alpha, materials, texture, mesh, clip rect; kept, not drawn.</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        readonly List<Material> m_Materials = new List<Material>();
        [System.NonSerialized] Texture m_Texture;
        [System.NonSerialized] Mesh m_Mesh;

        public int materialCount
        {
            get => m_Materials.Count;
            set { while (m_Materials.Count < value) m_Materials.Add(null); if (m_Materials.Count > value) m_Materials.RemoveRange(value, m_Materials.Count - value); }
        }
        public bool hasRectClipping { get; private set; }
        public Rect clipRect { get; private set; }
        public bool cull { get; set; }

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Color.a = alpha;
        public float GetAlpha() => m_Color.a;

        public void EnableRectClipping(Rect rect) { clipRect = rect; hasRectClipping = true; }
        public void DisableRectClipping() { hasRectClipping = false; }

        public void SetMaterial(Material material, int index)
        {
            if (index >= m_Materials.Count) materialCount = index + 1;
            m_Materials[index] = material;
        }
        public Material GetMaterial() => GetMaterial(0);
        public Material GetMaterial(int index) => index < m_Materials.Count ? m_Materials[index] : null;
        public void SetTexture(Texture texture) => m_Texture = texture;
        public Texture GetTexture() => m_Texture;
        /// <summary>Keeps a copy of the mesh (the graphics build theirs in one shared worker mesh).</summary>
        public void SetMesh(Mesh mesh)
        {
            if (mesh == null) { m_Mesh = null; return; }
            if (m_Mesh == null || m_Mesh == mesh) m_Mesh = new Mesh();
            m_Mesh.Clear();
            m_Mesh.vertices = mesh.vertices;
            m_Mesh.uv = mesh.uv;
            m_Mesh.colors32 = mesh.colors32;
            m_Mesh.normals = mesh.normals;
            m_Mesh.tangents = mesh.tangents;
            m_Mesh.triangles = mesh.triangles;
        }
        public Mesh GetMesh() => m_Mesh;
        public void Clear() { m_Mesh = null; m_Texture = null; m_Materials.Clear(); }
    }

    /// <summary>
    /// Unlike Unity's UIVertex, this stub has no simpleVert preset. A new vertex here has every
    /// field zero, including a transparent black colour.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;
    }
}
