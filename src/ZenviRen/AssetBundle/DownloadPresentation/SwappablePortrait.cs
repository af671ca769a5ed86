/*
 * Cross-fades between portraits using two child UI images: a current one and a previous one.
 * OnEnable rebuilds both children as blank, invisible and zero-sized. CrossFade first copies the
 * current image's sprite and layout onto the previous one and loads the new sprite into the
 * current one. It then lets the subclass position it through ReposeCurrentImage, and finally fades
 * the current image in and the previous one out. Both tweens and the delay timer advance only in
 * this component's Update.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using Melvezo;
using System.Runtime.CompilerServices;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public partial class SwappablePortrait : MonoBehaviour {
        public bool IsSwapping {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // True only while both images exist and both are tweening.
                return currentPortraitImage != null && currentPortraitImage.IsTweening &&
                    prevPortraitImage != null && prevPortraitImage.IsTweening;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
                ;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnEnable() {
            // Old children with the same names are removed first, so repeated enables do not pile
            // up extra images.
            RemoveExistPortraitImages();
            currentPortraitImage = CreatePortraitImage(currentPortraitImageName);
            prevPortraitImage = CreatePortraitImage(prevPortraitImageName);

            RemoveSprites();
            // Both images start transparent and zero-sized until the first CrossFade gives them a
            // sprite and size.
            currentPortraitImage.SetAlpha(0f);
            prevPortraitImage.SetAlpha(0f);
            currentPortraitImage.Size = Vector2.zero;
            prevPortraitImage.Size = Vector2.zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Update() {
            if (currentPortraitImage != null) currentPortraitImage.Update();
            if (prevPortraitImage != null) prevPortraitImage.Update();
            crossFadeDelayer.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveExistPortraitImages() {
            RemoveChild(currentPortraitImageName);
            RemoveChild(prevPortraitImageName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveChild(string name) {
            GameObject child = gameObject.FindChildByName(name);
            if (child != null) {
                Destroy(child);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        PortraitImage CreatePortraitImage(string name) {
            var go = new GameObject(name, typeof(UnityEngine.UI.Image));
            go.transform.SetParent(transform, false);
            var image = go.GetComponent<UnityEngine.UI.Image>();
            return new PortraitImage(image);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveSprites() {
            currentPortraitImage.Sprite = null;
            prevPortraitImage.Sprite = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SkipCrossFadeDelay() {
            // Only acts while a delayed cross-fade is still pending.
            if (crossFadeDelayer.IsTweening) crossFadeDelayer.Complete();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CrossFade(PortraitBundle portraitBundle, float delay) {
            // The undelayed overload runs once the delayer finishes or is completed early by
            // SkipCrossFadeDelay.
            crossFadeDelayer.Start(delay, () => CrossFade(portraitBundle));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CrossFade(PortraitBundle portraitBundle) {
            // A broken bundle gets one reload attempt. If that fails, nothing changes.
            if (portraitBundle.IsBroken()) {
                if (!portraitBundle.TryReloadSprite())
                    return;
            } 
            
            if (isIgnoreSameImage && portraitBundle.CardAssetBundleName == currentPortraitImage.CardAssetBundleName) return;

            // The order matters: ReposeCurrentImage reads the new sprite and bundle name that
            // PrepareCrossFade has just placed in the current image.
            PrepareCrossFade(portraitBundle);
            ReposeCurrentImage();
            PlayCrossFadeTween(Parameter.FadeDuration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SwitchToNewImage(PortraitBundle newPortraitBundle) {
            // The whole layout is copied so the outgoing image keeps showing exactly where the
            // current one was while it fades out.
            prevPortraitImage.Sprite = currentPortraitImage.Sprite;
            prevPortraitImage.CardAssetBundleName = currentPortraitImage.CardAssetBundleName;
            prevPortraitImage.Size = currentPortraitImage.Size;
            prevPortraitImage.Offset = currentPortraitImage.Offset;
            prevPortraitImage.Position = currentPortraitImage.Position;
            prevPortraitImage.Rotation = currentPortraitImage.Rotation;
            prevPortraitImage.Scale = currentPortraitImage.Scale;
            currentPortraitImage.Sprite = newPortraitBundle.Sprite;
            currentPortraitImage.CardAssetBundleName = newPortraitBundle.CardAssetBundleName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PrepareCrossFade(PortraitBundle portraitBundle) {
            SwitchToNewImage(portraitBundle);
            // On the first cross-fade the previous image has no sprite, so its alpha stays at 0.
            if (prevPortraitImage.Sprite != null) prevPortraitImage.Alpha = 1f;
            currentPortraitImage.Alpha = 0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PlayCrossFadeTween(float duration) {
            if (currentPortraitImage != null) currentPortraitImage.FadeIn(duration);
            if (prevPortraitImage != null) prevPortraitImage.FadeOut(duration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause() {
            if (prevPortraitImage != null) prevPortraitImage.PauseTween();
            if (currentPortraitImage != null) currentPortraitImage.PauseTween();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume() {
            if (prevPortraitImage != null) prevPortraitImage.ResumeTween();
            if (currentPortraitImage != null) currentPortraitImage.ResumeTween();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ReposeCurrentImage() {
            ;
        }
    }
}
