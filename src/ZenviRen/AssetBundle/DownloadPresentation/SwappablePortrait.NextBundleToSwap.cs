using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public partial class SwappablePortrait {
        [SerializeField] public PortraitPresentationParameter Parameter = new PortraitPresentationParameter();
        /// <summary>
        /// Which art of a card bundle this portrait shows (character or background).
        /// </summary>
        [SerializeField] protected PortraitBundleType portraitBundleType = PortraitBundleType.Character;
        /// <summary>
        /// The card bundles this portrait may show.
        /// </summary>
        [SerializeField] CardAssetBundleNameMultiSelector whiteList = new CardAssetBundleNameMultiSelector();

        protected string currentPortraitImageName = "CurrentPortraitImage";
        protected string prevPortraitImageName = "PrevPortraitImage";
        protected PortraitImage currentPortraitImage;
        protected PortraitImage prevPortraitImage;
        /// <summary>
        /// When set, a crossfade to the bundle already shown does nothing.
        /// </summary>
        protected bool isIgnoreSameImage;
        readonly UpdatingTweener crossFadeDelayer = new UpdatingTweener();

        PortraitBundle nextBundleToSwap = new PortraitBundle();

        public CardAssetBundleNameMultiSelector WhiteList => whiteList;

        /// <summary>
        /// The bundle queued for the next crossfade. Once the portrait has finished fading to it,
        /// an empty (not initialized) bundle stands in its place, so the next preload queues anew.
        /// </summary>
        public PortraitBundle NextBundleToSwap {
            get {
                if (nextBundleToSwap.IsInitialized && currentPortraitImage != null && !IsSwapping
                    && !crossFadeDelayer.IsTweening
                    && currentPortraitImage.CardAssetBundleName == nextBundleToSwap.CardAssetBundleName)
                    nextBundleToSwap = new PortraitBundle();
                return nextBundleToSwap;
            }
        }

        /// <summary>
        /// Queues a card bundle for the next crossfade; its sprite loads in the background
        /// (NextBundleToSwap.IsInitialized turns true when done).
        /// </summary>
        public void AddToSwap(string cardAssetBundleName) {
            nextBundleToSwap = new PortraitBundle(cardAssetBundleName, portraitBundleType);
        }
    }
}
