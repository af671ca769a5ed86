// Stand-in for UnityEngine.Camera: keeps its settings and does the real projection math (world <-> viewport <-> screen); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{

    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPreCull, onPreRender, onPostRender;

        private static Camera s_Current;
        private float? m_Aspect;

        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        private static readonly List<Camera> s_All = new List<Camera>();
        public Camera() { s_All.Add(this); }
        private static IEnumerable<Camera> Live()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            return s_All.Where(c => c.m_GameObject != null && c.enabled && c.m_GameObject.activeInHierarchy);
        }

        public static Camera main => Live().Where(c => c.m_GameObject.tag == "MainCamera").OrderByDescending(c => c.depth).FirstOrDefault();
        public static Camera current => s_Current;
        public static Camera[] allCameras => Live().ToArray();
        public static void SetupCurrent(Camera cur) => s_Current = cur;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; } = -1f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public bool allowHDR { get; set; }

        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight); }
            set => rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect
        {
            get => m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => m_Aspect = value;
        }

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;

        // Camera space here: the camera's local space (x right, y up, z forward), scale ignored.
        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = ToLocal(position);
            if (orthographic)
                return new Vector3(0.5f + p.x / (2f * orthographicSize * aspect), 0.5f + p.y / (2f * orthographicSize), p.z);
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            return new Vector3(0.5f + p.x / (2f * z * t * aspect), 0.5f + p.y / (2f * z * t), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            Vector3 local;
            if (orthographic)
                local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, z);
            else
            {
                float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                local = new Vector3((position.x - 0.5f) * 2f * z * t * aspect, (position.y - 0.5f) * 2f * z * t, z);
            }
            return ToWorld(local);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) { Rect r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0 ? (position.x - r.x) / r.width : 0f, r.height != 0 ? (position.y - r.y) / r.height : 0f, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        /// <summary>
        /// The eye argument is ignored; both eyes give the mono result.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToScreenPoint(position);
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            // Unlike Unity, whose perspective ray starts on the near plane, this ray starts at the
            // camera position and passes through the near-plane point; its direction is the
            // unnormalized offset to that point.
            return new Ray(transform.position, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        /// <summary>Nothing is drawn; the camera's callbacks and its scripts' OnPreCull/OnPreRender/OnPostRender run as in a render.</summary>
        public void Render()
        {
            onPreCull?.Invoke(this); Lifecycle.SendAlive(gameObject, "OnPreCull");
            onPreRender?.Invoke(this); Lifecycle.SendAlive(gameObject, "OnPreRender");
            onPostRender?.Invoke(this); Lifecycle.SendAlive(gameObject, "OnPostRender");
        }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            // Unlike Unity, which copies all of the other camera's settings, this stub leaves
            // orthographicSize, depth, cullingMask, allowHDR and any set aspect unchanged; only
            // the listed settings and the transform's position and rotation are copied.
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic;
            backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture; transparencySortMode = other.transparencySortMode;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }

    public static class RectTransformUtility
    {
        private static Vector3 ScreenToWorld(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (cam == null) return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            // Intersect the camera ray with the rect's plane.
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, ray.direction);
            // When the ray runs parallel to the rect's plane, the ray origin is used, and the
            // callers still return true; Unity returns false when the plane is not hit.
            if (Math.Abs(denom) < 1e-6f) return ray.origin;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            return ray.GetPoint(t);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint, cam));
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToWorld(rect, screenPoint, cam);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);


        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            var rts = child.GetComponentsInChildren<RectTransform>();
            if (rts.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Matrix4x4 toLocal = root.worldToLocalMatrix;
            Bounds? b = null;
            foreach (var rt in rts)
            {
                rt.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    Vector3 p = toLocal.MultiplyPoint3x4(c);
                    if (b == null) b = new Bounds(p, Vector3.zero); else { var x = b.Value; x.Encapsulate(p); b = x; }
                }
            }
            return b.Value;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);
    }
}
