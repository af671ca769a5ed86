/*
 * Resizes a UI Image to a target height or width while keeping its sprite's width-to-height ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    public static class ImageEx 
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResizeImageWithHeight(this Image image, float targetHeight)
        {
            // Without a sprite there is no ratio to keep, so the size is left unchanged.
            if (image.sprite == null)
            {
                return;
            }
            var ratio = GetWidthHeightRatio(image);
            // A 200×100 sprite has a ratio of 2, so a target height of 50 gives a size of 100×50.
            var deltaSize = new Vector2(targetHeight * ratio, targetHeight);

            SetSizeDelta(image, deltaSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResizeImageWithWidth(this Image image, float targetWidth)
        {
            if (image.sprite == null)
            {
                return;
            }
            var ratio = GetWidthHeightRatio(image);
            // With the same ratio of 2, a target width of 50 gives 50×25.
            var deltaSize = new Vector2(targetWidth, targetWidth / ratio);

            SetSizeDelta(image, deltaSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetWidthHeightRatio(Image image)
        {
            return image.sprite.rect.width / image.sprite.rect.height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetSizeDelta(Image image, Vector2 delta)
        {
            image.rectTransform.sizeDelta = delta;
            // Collapsing the anchors to one point makes sizeDelta the rect's actual size instead
            // of an offset from the anchored area.
            image.rectTransform.anchorMax = image.rectTransform.anchorMin;
            image.SetAllDirty();
        }
    }
}
