/*
 * Builds 256-by-1 textures that sample a Unity gradient and caches them under a string key, with
 * separate caches for textures with and without alpha. CreateOrFindTexture builds the key, looks
 * it up in the cache chosen by useAlpha, and calls CreateTexture only when no live texture is
 * stored there.
 */
namespace IxmeZa
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using UnityEngine;

    public static partial class GradientEx
    {
        /// <summary>
        /// Shared by every GetKey call, so each key must be turned into a string before the next
        /// key is built.
        /// </summary>
        private static StringBuilder keyBuilder;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GradientEx()
        {
            keyBuilder = new StringBuilder();
            colorOnlyCache = new Dictionary<string, WeakReference<Texture2D>>();
            withAlphaCache = new Dictionary<string, WeakReference<Texture2D>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearTextureCache()
        {
            colorOnlyCache.Clear();
            withAlphaCache.Clear();
        }

        /// <summary>
        /// Creates and caches a new instance of a texture representing the color gradient.
        /// With generateAtRuntime the texture is always built anew, with alpha, for a caller that
        /// keeps it for itself; the cache is neither read nor filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Texture2D CreateOrFindTexture(this Gradient gradient, bool useAlpha = true, bool generateAtRuntime = false)
        {
            // Runtime requests skip key building and caching entirely and pass useAlpha straight
            // to CreateTexture.
            if (generateAtRuntime)
                return CreateTexture(gradient, useAlpha);

            Dictionary<string, WeakReference<Texture2D>> cache = GetCache(useAlpha);
            string key = GetKey(gradient, useAlpha);

            WeakReference<Texture2D> wr;
            cache.TryGetValue(key, out wr);
            // A missing entry and one whose texture is no longer alive both lead to a rebuild that
            // overwrites the slot.
            bool rebuildTex = wr == null || !wr.IsAlive;

            Texture2D tex = null;
            if (rebuildTex)
            {
                tex = CreateTexture(gradient, useAlpha);
                cache[key] = new WeakReference<Texture2D>(tex);
            }

            return rebuildTex ? tex : wr.Target;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, WeakReference<Texture2D>> GetCache(bool useAlpha)
        {
            return useAlpha ? withAlphaCache : colorOnlyCache;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetKey(Gradient ramp, bool useAlpha)
        {
            if (ramp == null)
            {
                return string.Empty;
            }
            // Resetting the length clears the previous key; without it each new key would begin
            // with all earlier ones.
            keyBuilder.Length = 0;
            // The key lists the mode, then ':time=color' for each color key and, for the alpha
            // cache only, ':time=alpha' for each alpha key, so gradients with equal keys share one
            // texture.
            keyBuilder.Append(ramp.mode);
            for (int ii = 0; ii < ramp.colorKeys.Length; ii++)
            {
                keyBuilder.Append(":");
                keyBuilder.Append(ramp.colorKeys[ii].time);
                keyBuilder.Append("=");
                keyBuilder.Append(ramp.colorKeys[ii].color);
            }
            if (useAlpha)
            {
                for (int ii = 0; ii < ramp.alphaKeys.Length; ii++)
                {
                    keyBuilder.Append(":");
                    keyBuilder.Append(ramp.alphaKeys[ii].time);
                    keyBuilder.Append("=");
                    keyBuilder.Append(ramp.alphaKeys[ii].alpha);
                }
            }

            return keyBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Texture2D CreateTexture(Gradient gradient, bool useAlpha)
        {
            // ARGB32 keeps an alpha channel and RGB24 drops it; the final false means no mipmaps.
            var tex = new Texture2D(256, 1, useAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
            var pixels = tex.GetPixels();
            // Dividing by width minus one maps pixel 0 to t = 0 and pixel 255 to t = 1; pixel 128
            // samples t ≈ 0.502.
            float d = pixels.Length - 1;

            for (int ii = 0; ii < pixels.Length; ii++)
            {
                pixels[ii] = gradient.Evaluate(ii / d);
            }
            
            tex.SetPixels(pixels);
            tex.Apply(false);
            // DontSave keeps the generated texture out of saved scenes, and Clamp keeps sampling
            // at either end from wrapping to the other end.
            tex.hideFlags = HideFlags.DontSave;
            tex.wrapMode = TextureWrapMode.Clamp;

            return tex;
        }
    }
}
