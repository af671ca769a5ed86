using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    /// <summary>
    /// Still pictures of the screen for transitions: a camera is rendered once into a RawImage's render texture.
    /// </summary>
    public static class CameraTool
    {
        /// <summary>
        /// Renders the camera (Camera.main when none is given) once into a screen-sized render texture shown by the image.
        /// </summary>
        public static void CaptureSceneScreen(RawImage image, Camera camera = null)
        {
            if (image == null)
                return;
            if (camera == null)
                camera = Camera.main;
            var texture = GetScreenTexture(image);
            if (camera == null)
                return;
            var previous = camera.targetTexture;
            camera.targetTexture = texture;
            camera.Render();
            camera.targetTexture = previous;
        }

        /// <summary>
        /// Fills the image's render texture with one colour (Color.clear makes it transparent).
        /// </summary>
        public static void ClearRenderTexture(RawImage image, Color color)
        {
            if (image == null)
                return;
            var texture = GetScreenTexture(image);
            var previous = RenderTexture.active;
            RenderTexture.active = texture;
            GL.Clear(true, true, color);
            RenderTexture.active = previous;
        }

        // The image keeps its texture between captures; it is made anew only when the screen size changed.
        static RenderTexture GetScreenTexture(RawImage image)
        {
            var texture = image.texture as RenderTexture;
            if (texture == null || texture.width != Screen.width || texture.height != Screen.height)
            {
                if (texture != null)
                    texture.Release();
                texture = new RenderTexture(Screen.width, Screen.height, 24);
                image.texture = texture;
            }
            return texture;
        }
    }
}
