/*
 * Maps a portrait kind to an asset name and loads the matching sprite from a named asset bundle.
 * The constructor starts a background load through a coroutine, and TryReloadSprite loads
 * synchronously. Both paths switch off AssetBundleManager.CheckAppAssetValid while they load and
 * restore it afterwards. Background loads share a static counter, so the value saved before the
 * first overlapping load is the one restored when the last load finishes.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public static class PortraitBundleTypeExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToAssetName(this PortraitBundleType bundleType)
        {
            // Any kind other than Character or BG maps to an empty string, and that empty string
            // is then passed as the asset name.
            switch(bundleType)
            {
                case PortraitBundleType.Character:
                    {
                        return "character";
                    }
                case PortraitBundleType.BG:
                    {
                        return "bg";
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
    }

    /// <summary>
    /// [Sprite] 존재가 없거나, 언로딩되었으면 같은 이름의 MiniCutscnee_Image Object를 가지고 있지 않다고 사실상 인식해야 한다.
    /// </summary>
    public class PortraitBundle
    {
        /// <summary>
        /// 번들 이름
        /// </summary>
        public string CardAssetBundleName { get; protected set; }

        /// <summary>
        /// 카드에 적용될 이미지
        /// </summary>
        public UnityEngine.Sprite Sprite { get; protected set; }

        public PortraitBundleType PortraitType { get; private set; }

        public bool IsInitialized { get; private set; } = false;

        /// <summary>
        /// Counts background loads that have begun but not finished, across all instances; only the
        /// 0 to 1 and 1 to 0 transitions touch the saved flag.
        /// </summary>
        private static int asyncLoadsInFlight = 0;

        /// <summary>
        /// Holds the flag captured by the first overlapping background load and is only meaningful
        /// while the counter is above zero.
        /// </summary>
        private static bool savedCheckAssetValid;

        /// <summary>
        /// An empty bundle: nothing queued, not initialized.
        /// </summary>
        public PortraitBundle()
        {
        }

        /// <summary>
        /// Starts loading the bundle's sprite in the background; IsInitialized turns true when done.
        /// </summary>
        public PortraitBundle(string cardAssetBundleName, PortraitBundleType portraitType)
        {
            CardAssetBundleName = cardAssetBundleName;
            PortraitType = portraitType;
            LoadSpriteAsync();
        }

        public bool IsBroken()
        {
            return Sprite == null;
        }

        /// <summary>
        /// Loads synchronously and reports success only if a sprite was obtained. IsInitialized
        /// becomes true even when the load fails.
        /// </summary>
        public bool TryReloadSprite()
        {
            LoadSprite();

            return !IsBroken();
        }

        /// <summary>
        /// Card Sprite를 로딩한다.
        /// </summary>
        private void LoadSprite()
        {
            // The current value is restored afterwards, so a synchronous load made during
            // background loads leaves the flag as it found it.
            var checkAssetValidDefaultValue = AssetBundleManager.CheckAppAssetValid;
            AssetBundleManager.CheckAppAssetValid = false;
            this.Sprite = AssetBundleManager.LoadAsset<Sprite>(this.CardAssetBundleName, this.PortraitType.ToAssetName(), false);
            AssetBundleManager.CheckAppAssetValid = checkAssetValidDefaultValue;
            this.IsInitialized = true;
        }

        private void LoadSpriteAsync()
        {
            Chore.Execute(LoadSpriteAsyncChore);
        }

        private IEnumerator LoadSpriteAsyncChore()
        {
            // Example: two loads start, so the first saves true and sets the count to 1, and the
            // second only raises it to 2. The value true is restored only when both have finished.
            if (asyncLoadsInFlight++ == 0) savedCheckAssetValid = AssetBundleManager.CheckAppAssetValid;
            AssetBundleManager.CheckAppAssetValid = false;
            var spriteRequest = WaitFor.Return(AssetBundleManager.LoadAssetAsync<Sprite>(this.CardAssetBundleName, this.PortraitType.ToAssetName(), false));

            yield return spriteRequest;

            if (--asyncLoadsInFlight == 0) AssetBundleManager.CheckAppAssetValid = savedCheckAssetValid;
            // The result is stored even when null, so IsInitialized can be true while IsBroken
            // also reports true.
            this.Sprite = spriteRequest.Value;
            this.IsInitialized = true;
        }
    }
}
