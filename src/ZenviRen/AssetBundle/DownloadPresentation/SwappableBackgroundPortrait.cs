/*
 * Sizes a background portrait image to fill its parent, choosing the fitted axis by comparing the
 * screen's aspect ratio with the texture's. The base class calls ReposeCurrentImage during a
 * cross-fade, and this override routes to width or height fitting. Parent size comes from the
 * parent RectTransform's rect. The other dimension is derived from the texture aspect so the image
 * is never stretched.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public class SwappableBackgroundPortrait : SwappablePortrait {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnEnable() {
            base.OnEnable();
            // With this set, the base CrossFade returns early when the incoming bundle has the
            // same asset bundle name as the current image, so the same background does not fade
            // into itself.
            isIgnoreSameImage = true;
            // Being the first sibling makes this render behind the other UI children of the same
            // parent.
            gameObject.transform.SetAsFirstSibling();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ReposeCurrentImage() {
            FitCurrentImageToScreen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FitCurrentImageToScreen() {
            if (ShouldBeFitToWidth()) FitCurrentImageToParentWidth();
            else FitCurrentImageToParentHeight();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ShouldBeFitToWidth() {
            // Example: a 1920x1080 screen (about 1.78) and a texture aspect of 1.5 pick width
            // fitting. If the parent is 1920 wide, the height becomes 1280.
            return ScreenAspectRatio() >= currentPortraitImage.TextureAspectRatio;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float ScreenAspectRatio() {
            // The float cast keeps integer division from truncating the ratio, for example to 1
            // for 1920/1080.
            return (float)Screen.width / Screen.height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FitCurrentImageToParentHeight() {
            var newSize = currentPortraitImage.Size;
            newSize.y = ParentHeight();
            newSize.x = newSize.y * currentPortraitImage.TextureAspectRatio;
            currentPortraitImage.Size = newSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FitCurrentImageToParentWidth() {
            var newSize = currentPortraitImage.Size;
            newSize.x = ParentWidth();
            newSize.y = newSize.x / currentPortraitImage.TextureAspectRatio;
            currentPortraitImage.Size = newSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float ParentHeight() {
            return ParentRectTransform().rect.height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        float ParentWidth() {
            return ParentRectTransform().rect.width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        RectTransform ParentRectTransform() {
            return gameObject.transform.parent.GetComponent<RectTransform>();
        }
    }
}
