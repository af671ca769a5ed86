/*
 * Applies colour grading to the camera image. SetColorMap turns a 2D lookup strip into a 3D colour
 * texture and fetches a gradient texture. It creates the grading material on first use and binds
 * both textures to it. Until then, OnRenderImage copies the image unchanged. EnableGradientColor
 * and DisableGradientColor tween the shader's gradient strength over one second, towards the
 * clamped target or towards zero. Any earlier tween stored under the gradient texture's hash code
 * is killed first. OnDestroy frees the material and the 3D texture that this component created.
 */
using IxmeZa;
using DG.Tweening;
using ZenviRen;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    [RequireComponent(typeof(Camera))]
    public partial class ColorGradingCamera : MonoBehaviour
    {
        private Material material;
        private Texture3D colorMap;
        private Texture2D gradientMap;
        private float currentGradientStrength;
        private float targetGradientStrength;

        private void OnDestroy()
        {
            // Both objects use HideAndDontSave, so they are not cleaned up with the scene and must
            // be destroyed here.
            Destroy(material);
            Destroy(colorMap);
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (material != null)
            {
                Graphics.Blit(source, destination, material);
            }
            else
            {
                Graphics.Blit(source, destination);
            }
        }

        private Texture3D CreateMap3D(Texture2D colorMap2D)
        {
            int h = colorMap2D.height;
            // The cube edge is the strip height raised to 2/3, truncated to int. A height of 64
            // aims at 16, giving 16×16×16 = 4096 colours.
            int res = (int)Mathf.Pow(h, 2f / 3f);
            var texture3D = new Texture3D(res, res, res, TextureFormat.RGB24, false);
            texture3D.filterMode = FilterMode.Bilinear;
            texture3D.wrapMode = TextureWrapMode.Clamp;
            texture3D.hideFlags = HideFlags.HideAndDontSave;
            var colors = new Color[res * res * res];
            for (int i = 0; i < res; ++i)
                for (int x = 0; x < res; ++x)
                    for (int y = 0; y < res; ++y)
                    {
                        // Slice i starts at column (i*res) % h and row (i*res / h)*res. With res
                        // 16 and h 64, slice 5 reads from column 16, row 16.
                        Color color = colorMap2D.GetPixel(x + i * res % h, y + i * res / h * res);
                        // x varies fastest, then y, then the slice, which is the x-y-z order that
                        // Texture3D.SetPixels expects.
                        colors[x + y * res + i * res * res] = color;
                    }
            texture3D.SetPixels(colors);
            texture3D.Apply();
            return texture3D;
        }

        /// <summary>
        /// A single blend colour is a gradient of that colour from end to end.
        /// </summary>
        public void SetColorMap(Texture2D colorMap2D, Color blendColor, float targetGradientStrength_)
        {
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(blendColor, 0f), new GradientColorKey(blendColor, 1f) },
                new[] { new GradientAlphaKey(blendColor.a, 0f), new GradientAlphaKey(blendColor.a, 1f) });
            SetColorMap(colorMap2D, gradient, targetGradientStrength_);
        }

        /// <summary>
        /// Each call builds a new 3D map from colorMap2D. The gradient strength is not changed
        /// here; it moves only through Enable/DisableGradientColor.
        /// </summary>
        public void SetColorMap(Texture2D colorMap2D, Gradient gradient, float targetGradientStrength_)
        {
            if (colorMap != null)
            {
                // The previous 3D map is destroyed before it is replaced, so repeated calls do not
                // accumulate textures.
                Destroy(colorMap);
            }

            colorMap = CreateMap3D(colorMap2D);
            gradientMap = GradientEx.CreateOrFindTexture(gradient, false);

            // For example, a requested strength of 1.5 is stored as 1 and -0.2 is stored as 0.
            targetGradientStrength = Mathf.Clamp(targetGradientStrength_, 0f, 1f);

            if (material == null)
            {
                material = new Material(BundleResources.Load<Shader>("Shaders/ColorGradingShader"));
                material.hideFlags = HideFlags.HideAndDontSave;
            }

            material.SetTexture("_ColorMap", colorMap);
            material.SetTexture("_GradientMap", gradientMap);
        }

        public void EnableGradientColor()  => SetGradientColor(targetGradientStrength);
        public void DisableGradientColor() => SetGradientColor(0f);

        private void SetGradientColor(float strength)
        {
            // The material is only created by SetColorMap, which has already assigned gradientMap.
            // Calls made before that do nothing.
            if(material != null)
            {   
                // This stops a tween still running from an earlier call, so two tweens never write
                // _GradientStrength at once.
                ActiveTweenPool.Instance.Kill(gradientMap.GetHashCode(), true);

                float duration = 1f;

                // The tween starts from the current strength, so a reversal partway through
                // continues from there. The move always takes 1 second at a linear rate, for
                // example 0.4 to 1 or 0 to 1.
                var locTween = DOTween.To(() => currentGradientStrength, gs =>
                {
                    currentGradientStrength = gs;
                    material.SetFloat("_GradientStrength", currentGradientStrength);
                }, strength, duration).SetEase(Ease.Linear);

                ActiveTweenPool.Instance.Add(gradientMap.GetHashCode(), locTween);
            }
        }
    }
}
