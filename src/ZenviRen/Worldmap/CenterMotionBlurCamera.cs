/*
 * Sends the camera image through a motion-blur material. Awake creates the material, sets 16
 * samples, depth 10 and blur off. Because SetDepth sets changed, and nothing here clears it, every
 * frame after that is redirected. OnPreRender renders into a temporary screen-sized texture with a
 * 24-bit depth buffer. OnPostRender then passes depth to the material, detaches the texture, blits
 * it to the screen through the material and releases it.
 */
using IxmeZa;
using UnityEngine;
using ZenviRen;

namespace ZenviRen.Worldmap
{
    [RequireComponent(typeof(Camera))]
    internal partial class CenterMotionBlurCamera : MonoBehaviour
    {
        private float aspect;
        private Camera cameraComponent;
        private bool changed;
        private float depth;
        private Material material;
        private RenderTexture target;
        /// <summary>
        /// The depth applied by Awake.
        /// </summary>
        private static readonly float ORIGINAL_DEPTH = 10f;

        private Material Material
        {
            get
            {
                if (material == null)
                {
                    material = new Material(BundleResources.Load<Shader>("Shaders/MotionBlur"));
                }
                return material;
            }
        }

        public void SetDepth(float value)
        {
            // Setting depth or aspect turns on the redirect in the render callbacks.
            changed = true;
            depth = value;
        }

        public float GetDepth()
        {
            return depth;
        }

        public void SetAspect(float value)
        {
            changed = true;
            aspect = value;
        }

        public float GetAspect()
        {
            return aspect;
        }

        public void SetBlurEnable(bool enable)
        {
            // The shader flag is passed as a float, 1 for on and 0 for off. The Material property
            // creates the material if needed, so this works before any rendering.
            Material.SetFloat("_doBlur", enable ? 1 : 0);
        }

        private void Awake()
        {
            cameraComponent = gameObject.GetComponent<Camera>();

            Material.SetFloat("_nSamples", 16);
            SetDepth(ORIGINAL_DEPTH);
            SetBlurEnable(false);
        }

        private void OnPreRender()
        {
            if (changed)
            {
                target = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
                cameraComponent.targetTexture = target;
            }
        }

        private void OnPostRender()
        {
            if (changed)
            {
                // Depth is pushed every rendered frame, so a SetDepth call takes effect on the
                // next frame.
                Material.SetFloat("_depth", depth);
                // The camera is detached before the release, so it does not keep a texture that
                // has been returned to the pool.
                cameraComponent.targetTexture = null;

                Graphics.Blit(target, null as RenderTexture, Material);
                RenderTexture.ReleaseTemporary(target);
            }
        }
    }
}
