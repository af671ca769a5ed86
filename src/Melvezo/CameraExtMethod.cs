/*
 * Camera extensions that convert world positions to GUI coordinates or to a -1..1 viewport range,
 * and render one frame of a camera into a texture.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	public static class CameraExtMethod
	{
		//카메라 시점에서, position에 렌더링 되는 위치.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 WorldToGuiPoint(this Camera camera, Vector3 position)
		{
			Vector3 screenPoint = camera.WorldToScreenPoint(position);
			// Screen points count y up from the bottom, while GUI counts down from the top. With a
			// 1080-pixel screen, y 100 becomes 980.
			screenPoint.y = Screen.height - screenPoint.y;

			return screenPoint;
		}

		//-1 ~ 1
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Vector3 WorldToExtendedViewportPoint(this Camera camera, Vector3 position)
		{
			Vector3 viewportPoint = camera.WorldToViewportPoint(position);
			// Maps 0..1 onto -1..1, so 0.75 becomes 0.5. z keeps the camera-space depth unchanged.
			viewportPoint.x = viewportPoint.x * 2.0f - 1.0f;
			viewportPoint.y = viewportPoint.y * 2.0f - 1.0f;
			return viewportPoint;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Capture(this Camera camera, RenderTexture rt, Texture2D resultTex)
		{
			// The current target and the active render texture are saved first so both can be
			// restored after the capture.
			RenderTexture curRT = camera.targetTexture;
			RenderTexture outputActive = RenderTexture.active;

			camera.targetTexture = rt;
			camera.Render();

			// ReadPixels reads from the active render texture, so rt is made active. The region
			// copied is the size of resultTex, starting at the origin.
			RenderTexture.active = rt;
			resultTex.ReadPixels(new Rect(0, 0, resultTex.width, resultTex.height), 0, 0);
			camera.targetTexture = curRT;

			RenderTexture.active = outputActive;
		}
	}
}
