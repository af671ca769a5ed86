using UnityEngine;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    /// <summary>
    /// Maps a world point into the canvas's local space, with the result measured from the canvas
    /// pivot; a viewport x of 0.5 on an 800-wide canvas with pivot 0.5 gives 0.
    /// </summary>
    public static class CameraEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 WorldToCanvasPosition(this Camera camera, RectTransform canvas, Vector3 position)
        {
            //Vector position (percentage from 0 to 1) considering camera size.
            var temp = camera.WorldToViewportPoint(position);

            //Calculate position considering the size of the canvas.
            temp.y *= canvas.sizeDelta.y;
            temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

            temp.x *= canvas.sizeDelta.x;
            temp.x -= canvas.sizeDelta.x * canvas.pivot.x;

            return temp;
        }
    }
}
