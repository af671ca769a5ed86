/*
 * Holds the download presentation layer's state: inspector settings for two portrait waves, the
 * card bundle repositories and updater, two timers, progress flags, and awaiters for the messages
 * and query of the bundle loading steps.
 */
using System;
using UnityEngine;
using Melvezo;
using ZenviRen.Presentation;
using static ZenviRen.AssetBundle.AssetBundleModule;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class DownloadPresentationLayer
    {
        // Inspector settings of the portrait waves.
        [SerializeField] private DownloadPresentationLayerParameter IllustPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] private DownloadPresentationLayerParameter BackgroundPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] private float EffectImageFadeInDuration = 0.5f;

        /// <summary>
        /// Not serialized; these are assigned in code.
        /// </summary>
        private CharacterPortraitPresentation portraitPresentation;
        private ValidAssetBundleRepository validCardAssetBundleRepository;
        private ValidAssetBundleRepositoryPeriodicUpdater assetBundleRepositoryPeriodicUpdater;

        /// <summary>
        /// The current step of Update and of the status check; each step swaps in the next.
        /// </summary>
        private Action updateAction;
        private Action checkStatusAction;

        /// <summary>
        /// Timers for the two periodic checks: the presentation start conditions and the feature
        /// matrix validation.
        /// </summary>
        private TimeTracker checkPresentationStartConditionTimer;
        private TimeTracker checkFeatureMatrixValidationTimer;

        /// <summary>
        /// Progress flags for the loading and presentation steps; like any bool field, each starts
        /// false.
        /// </summary>
        private bool isLogicInitialized;
        private bool isSchedulersPausedBeforeLogicInitialization;
        private bool isDataBundleDownloaded;
        private bool isFeatureMatrixLoadable;
        private bool isLoadingCompleted;
        private bool isPresentationStarted;
        private bool isPresentationCompleted;

        /// <summary>
        /// Awaiters for the messages that bracket bundle settling and report loading completion and
        /// download size, plus the query that allows moving on after loading.
        /// </summary>
        private MessageAwaiter<StartInitRelatedModulesAfterSettleBundlesMessage> startSettlingBundlesAwaiter;
        private MessageAwaiter<EndInitRelatedModulesAfterSettleBundlesMessage> endSettlingBundlesAwaiter;
        private MessageAwaiter<LoadingCompleteMessage> assetBundleLoadingCompleteAwaiter;
        private MessageAwaiter<DownloadableAssetBundleSizeMessage> checkDownloadSizeAwaiter;
        private QueryAwaiter<AllowToGoAfterLoadingStepQuery> presentationCompleteAwaiter;
    }
}
