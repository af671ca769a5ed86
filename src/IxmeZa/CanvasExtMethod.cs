/*
 * Converts a world position, through the canvas's world camera, into canvas units measured from
 * the canvas center.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    public static class CanvasExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 GetSize(this Canvas canvas)
        {
            RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
            return CanvasRect.rect.size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetCanvasPosition(this Canvas canvas, Vector3 position)
        {
            Vector3 result = canvas.worldCamera.WorldToViewportPoint(position);
            // Viewport 0..1 becomes -0.5..0.5; x 0.75 on a 1000-wide canvas gives 250.
            result -= new Vector3(0.5f, 0.5f); // 유니티 UI와 맞추기 위해서
            return Vector3.Scale(result, canvas.GetSize());
        }
    }
}
