/*
 * Draws the camera in grayscale while enabled. Before rendering, the camera is redirected into a
 * temporary texture the size of the screen. After rendering, that texture is blitted to the screen
 * through a grayscale material, created on first use from bundle resources, and then released.
 * SetGrayScaleEnable sets the flag that both render callbacks check.
 */
using UnityEngine;
using IxmeZa;

namespace ZenviRen.CameraPostEffect
{
    [RequireComponent(typeof(Camera))]
    internal partial class GrayScaleCamera : MonoBehaviour
    {
        private Material Material
        {
            get
            {
                if (material == null)
                {
                    material = new Material(BundleResources.Load<Shader>("Shaders/GrayScale"));
                }
                return material;
            }
        }

        public void SetGrayScaleEnable(bool value)
        {
            isGrayScale = value;
        }

        private void Awake()
        {
            cameraComponent = gameObject.GetComponent<Camera>();
        }

        private void OnPreRender()
        {
            if (isGrayScale)
            {
                // The texture has no depth buffer (0) and is taken every frame, so it must be
                // released in OnPostRender of that same frame.
                target = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
                cameraComponent.targetTexture = target;
            }
        }

        private void OnPostRender()
        {
            if (isGrayScale)
            {
                Material.SetFloat("_GrayscaleStrength", GrayScaleStrength);
                // The target is cleared before the blit and release, so the camera is not left
                // pointing at a released texture.
                cameraComponent.targetTexture = null;

                Graphics.Blit(target, null as RenderTexture, Material);
                RenderTexture.ReleaseTemporary(target);
            }
        }
    }
}
