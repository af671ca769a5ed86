// Helper of the UnityEngine.UI stand-in: screen point to RectTransform-local point (overlay canvases: screen = world; camera canvases: ray onto the rect's plane).
using UnityEngine;

namespace UnityEngine.UI
{
    internal static class UIGeometry
    {
        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            // Without a camera, the screen x and y are kept and the z is taken from the rect.
            // Unity casts a ray along +z onto the rect's plane instead, which gives a different
            // point only when the rect is rotated.
            if (cam == null) return true;
            var ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(denom, 0f)) return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (distance < 0) return false;
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }

        internal static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam, Vector4 padding = default)
        {
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            var r = rect.rect;
            return local.x >= r.xMin + padding.x && local.x <= r.xMax - padding.z && local.y >= r.yMin + padding.y && local.y <= r.yMax - padding.w;
        }
    }
}
