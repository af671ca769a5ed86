/*
 * Runs a two-layer portrait presentation, character illustrations and backgrounds, on one
 * GameObject. The constructor collects the object's active direct children, the Images on those
 * children and the swappable portraits of each layer, then hides the children. The schedulers
 * exist only after InitializeLogics or Reset, so Start, Poll, Pause, End and the queries need one
 * of those first. Start shows the children, fades the effect images in and starts both schedulers;
 * Poll advances them. Both schedulers share the valid asset-bundle repository.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;

using DG.Tweening;

using Melvezo;
using UnityEngine.Assertions;

namespace ZenviRen.Presentation
{
    public partial class CharacterPortraitPresentation
    {
        private DownloadPresentationLayerParameter illustParameter;
        private DownloadPresentationLayerParameter backgroundParameter;
        private float effectImageFadeInDuration;

        private PortraitPresentationScheduler illustPortraitPresentationScheduler;
        private PortraitPresentationScheduler backgroundPortraitPresentationScheduler;

        private Image[] effectImages;

        private ValidAssetBundleRepository validCardAssetBundleRepository;

        private readonly GameObject presentationGameObject;
        private GameObject[] children;
        private List<SwappablePortrait> swappableIllustPortraits;
        private List<SwappablePortrait> swappableBackgroundPortrait;

        public CharacterPortraitPresentation(GameObject presentationGameObject,
            DownloadPresentationLayerParameter illustParameter,
            DownloadPresentationLayerParameter backgroundParameter,
            float effectImageFadeInDuration,
            ValidAssetBundleRepository validCardAssetBundleRepository)
        {
            this.presentationGameObject = presentationGameObject;
            this.illustParameter = illustParameter;
            this.backgroundParameter = backgroundParameter;
            this.effectImageFadeInDuration = effectImageFadeInDuration;
            this.validCardAssetBundleRepository = validCardAssetBundleRepository;
            Initialize();
        }

        /// <summary>
        /// Builds new schedulers from the repository's refreshed state and hides the children
        /// again, ready for another Start.
        /// </summary>
        public void Reset()
        {
            InitializeLogics();

            HideChildren();
        }

        /// <summary>
        /// The enough-images checks use the new repository at once. Schedulers that already exist
        /// keep the repository they were given until InitializeLogics builds new ones.
        /// </summary>
        public void SetValidCardAssetBundleRepository(ValidAssetBundleRepository cardAssetBundleRepository)
        {
            validCardAssetBundleRepository = cardAssetBundleRepository;
        }

        public void Poll()
        {
            illustPortraitPresentationScheduler.Poll();
            backgroundPortraitPresentationScheduler.Poll();
        }

        public void Start()
        {
            ShowChildren();

            FadeInEffectImages();

            illustPortraitPresentationScheduler.Start();
            backgroundPortraitPresentationScheduler.Start();
        }

        /// <summary>
        /// Each layer waits its own time before starting, so the illustration and background can
        /// begin at different moments.
        /// </summary>
        public void Start(float illustStartWaitingDuration, float backgroundStartWaitingDuration)
        {
            ShowChildren();

            FadeInEffectImages();

            illustPortraitPresentationScheduler.Start(illustStartWaitingDuration);
            backgroundPortraitPresentationScheduler.Start(backgroundStartWaitingDuration);
        }

        /// <summary>
        /// The children are left visible. Killing with completion puts each effect image at its
        /// final, fully opaque alpha.
        /// </summary>
        public void End()
        {
            KillEffectTweens();

            illustPortraitPresentationScheduler.EndScheduler();
            backgroundPortraitPresentationScheduler.EndScheduler();
        }

        public void Pause()
        {
            illustPortraitPresentationScheduler.Pause();
            backgroundPortraitPresentationScheduler.Pause();
        }

        public void Resume()
        {
            illustPortraitPresentationScheduler.Resume();
            backgroundPortraitPresentationScheduler.Resume();
        }

        public bool IsIllustPortraitsShownNothingYet()
        {
            return illustPortraitPresentationScheduler.IsNothingShownYet();
        }

        public void SkipIllustPortraitDelay()
        {
            illustPortraitPresentationScheduler.SkipAllDelay();
        }

        public bool IsIllustPortraitPresentationCompleted()
        {
            return illustPortraitPresentationScheduler.IsPresentationCompleted();
        }

        public void ActivateSyncedCrossFade()
        {
            illustPortraitPresentationScheduler.UseSyncedCrossFade = true;
        }

        /// <summary>
        /// Every illustration portrait needs at least two whitelisted bundles that are valid now.
        /// For example, whitelist {a,b,c} with valid {b,c} passes, but one portrait with only {a}
        /// valid fails the whole check. With no portraits, All returns true.
        /// </summary>
        public bool HasEnoughNumberOfIllustPortraitImages()
        {
            var currentValidAssetBundleNames = validCardAssetBundleRepository.ValidAssetBundleNames();

            return swappableIllustPortraits.All((portrait) =>
            {
                return portrait.WhiteList.SelectedCardAssetBundleNames
                        .Intersect(currentValidAssetBundleNames)
                        .Count() >= 2;
            });
        }

        /// <summary>
        /// Background portraits need only one valid whitelisted bundle each.
        /// </summary>
        public bool HasEnoughNumberOfBackgroundPortraitImages()
        {
            var currentValidAssetBundleNames = validCardAssetBundleRepository.ValidAssetBundleNames();

            return swappableBackgroundPortrait.All((portrait) =>
            {
                return portrait.WhiteList.SelectedCardAssetBundleNames
                        .Intersect(currentValidAssetBundleNames)
                        .Count() >= 1;
            });
        }

        void Initialize()
        {
            InitializeGameObjects();

            HideChildren();
        }

        void InitializeGameObjects()
        {
            CollectChildren();

            CollectEffectImages();
            CollectSwappableIllustPortraits();
            CollectSwappableBackgroundPortraits();
        }

        public void InitializeLogics()
        {
            // The repository is refreshed before the schedulers are built, so they start from the
            // current valid set.
            validCardAssetBundleRepository.Update();

            illustPortraitPresentationScheduler = new PortraitPresentationScheduler(swappableIllustPortraits, illustParameter, validCardAssetBundleRepository, PortraitBundleType.Character, 0.1f);
            backgroundPortraitPresentationScheduler = new PortraitPresentationScheduler(swappableBackgroundPortrait, backgroundParameter, validCardAssetBundleRepository, PortraitBundleType.BG, 1f);
        }

        void CollectChildren()
        {
            // GetComponentsInChildren also returns the root and all deeper descendants, and it
            // skips inactive objects. The parent filter keeps only direct children, and Except
            // also drops the root.
            children = presentationGameObject.GetComponentsInChildren<Transform>()
                                                   .Where(tr => tr.parent == presentationGameObject.transform)
                                                   .Except(new Transform[] { presentationGameObject.transform })
                                                   .Select(child => child.gameObject)
                                                   .ToArray();
        }

        void CollectSwappableIllustPortraits()
        {
            swappableIllustPortraits = new List<SwappablePortrait>();

            // Reverse flips the depth-first hierarchy order, so the last portrait in the hierarchy
            // comes first.
            foreach (var portrait in presentationGameObject.GetComponentsInChildren<SwappableIllustPortrait>().Reverse())
                swappableIllustPortraits.Add(portrait);
        }

        void CollectEffectImages()
        {
            // Only direct children are searched, so Images nested deeper are not faded.
            effectImages = children.Where(child => child.GetComponent<Image>() != null)
                                      .Select(child => child.GetComponent<Image>())
                                      .ToArray();
        }

        void CollectSwappableBackgroundPortraits()
        {
            swappableBackgroundPortrait = new List<SwappablePortrait>();

            foreach (var portrait in presentationGameObject.GetComponentsInChildren<SwappableBackgroundPortrait>().Reverse())
                swappableBackgroundPortrait.Add(portrait);

        }

        public void HideChildren()
        {
            foreach (var child in children)
            {
                child.gameObject.SetActive(false);
            }
        }

        public void ShowChildren()
        {
            UnityEngine.Debug.Log("CharacterPresentationLayer children count :" + children.Length);
            foreach (var child in children)
            {
                child.SetActive(true);
            }
        }

        public void KillEffectTweens()
        {
            foreach (var image in effectImages)
            {
                // Passing true completes each running fade before killing it.
                image.DOKill(true);
            }
        }

        public void FadeInEffectImages()
        {
            foreach (var image in effectImages)
            {
                // Each image starts transparent and then tweens to full opacity over
                // effectImageFadeInDuration.
                image.color = image.color.OverrideAlpha(0f);
                image.DOFade(1f, effectImageFadeInDuration);
            }
        }
    }
}
