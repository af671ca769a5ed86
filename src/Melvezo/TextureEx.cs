namespace Melvezo
{
    using UnityEngine;

    public class TextureEx
    {
        //----------------------------------------------------------------------------
        public static Texture2D Resize(Texture2D tex, int width, int height)
        {
            // Uses an uncompressed RGBA32 format, and creates mipmaps only when the source has more than one
            // level.
            Texture2D dstTex = new Texture2D(width, height, TextureFormat.RGBA32, 1 < tex.mipmapCount);

            // Only mip level 0 is written. Other levels come from Apply recalculating mipmaps.
            Color[] pixels = dstTex.GetPixels(0);

            // Samples are taken at x/width, so for width 4 the u values are 0, 0.25, 0.5 and 0.75.
            // The last column never reaches 1.
            float u = 1f / width;
            float v = 1f / height;
            for(int i=0; i<pixels.Length; i++)
            {
                // Pixels are stored row by row, so index 9 at width 4 gives x = 1 and y = 2.
                int x = i % width;
                int y = i / width;

                pixels[i] = tex.GetPixelBilinear(u * x, v * y);
            }

            dstTex.SetPixels(pixels, 0);
            // Apply uploads the pixels to the GPU. Without it the new texture shows nothing.
            dstTex.Apply();

            return dstTex;
        }
    }
}
