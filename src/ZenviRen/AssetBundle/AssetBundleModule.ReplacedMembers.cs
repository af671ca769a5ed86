using System.Collections;
using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// The members the other pieces call whose first-commit copies (AssetBundleModule.LoadingSteps.cs and .cs)
    /// are written against another engine and are left out; built here on this module's own
    /// pieces (.BundleLists, .FileDownloads, .LocalBundlesAndWaitingScreen, .EnumsAndDownloadAdditional).
    /// </summary>
    public partial class AssetBundleModule : Module
    {
        /// <summary>
        /// Sorting orders of the waiting screen: below the modal dialogs (998) while the loading
        /// steps show their dialogs, above them otherwise.
        /// </summary>
        const int WaitingSortingOrder = 997;
        const int DialogSortingOrder = 999;

        /// <summary>
        /// Seconds the background download indicator stays up before it is closed.
        /// </summary>
        const float DownloadSize_LatencyTime = 0.5f;

        /// <summary>
        /// Progress of settling the static bundles, sent to the loading bar.
        /// </summary>
        LoadingProgress loadingProgress;

        /// <summary>
        /// Folder of the bundles shipped with the app (the list's paths are relative to it).
        /// </summary>
        string StreamingAssetsPath => AppBundlePath;

        /// <summary>
        /// One Bundle entry per bundle file, without dependencies yet (LoadAssetBundleManifest
        /// fills them). Does all its work at once and never yields (the compiled original is
        /// class bh of the left-out .CompiledIterators).
        /// </summary>
        IEnumerator FillBundleDataWithoutDependency()
        {
            foreach (KeyValuePair<string, BundleFile> current in bundleFiles)
            {
                Bundle bundle = new Bundle();
                bundle.Name = current.Key;
                bundle.File = current.Value;
                bundle.FullPath = current.Value.Content.FullPath;
                bundle.AllDependencyList = new List<string>();
                bundle.DirectDependencyList = new List<string>();
                bundle.AssetNames = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase);
                bundles[current.Key] = bundle;
            }
            yield break;
        }

        /// <summary>
        /// The bundle entries, then their dependencies from the platform's manifest bundle (LoadBundleFromLocal, .LocalBundlesAndWaitingScreen).
        /// </summary>
        IEnumerator LoadAssetBundleManifest()
        {
            if (bundles.Count == 0)
                yield return FillBundleDataWithoutDependency();
            yield return LoadBundleFromLocal();
        }

        IEnumerator ShowWaitingScreen(bool skipFade = false)
        {
            yield return OpenWaitingScreen(skipFade);
        }

        IEnumerator HideWaitingScreen()
        {
            yield return CloseWaitingScreen();
        }

        /// <summary>
        /// The same short pause as ShowWaitingIndicator, so the indicator is seen to go.
        /// </summary>
        IEnumerator HideWaitingIndicator()
        {
            yield return WaitFor.Seconds(0.1f);
        }

        /// <summary>
        /// The additional (high-quality) level download; DownloadAdditional (.EnumsAndDownloadAdditional) marks the HQ images
        /// and sounds ready and reports completion.
        /// </summary>
        IEnumerator DownloadAdditionalInternal(bool backgroundDownload)
        {
            yield return DownloadAdditional(backgroundDownload);
        }

        /// <summary>
        /// Download through the native plug-in downloader (AddAssetDownloadTask).
        /// </summary>
        IEnumerator DownloadFiles_Native(long totalSize, List<BundleFile> files)
        {
            yield return DownloadAssetBundleFilesReborn(files, totalSize);
        }

        /// <summary>
        /// Download through the engine (HttpModule), one file after another.
        /// </summary>
        IEnumerator DownloadFiles_Default(long totalSize, List<BundleFile> files)
        {
            yield return DownloadAssetBundleFiles(files, totalSize);
        }
    }
}
