namespace ZenviRen
{
    public partial class AssetDownloaderHandler
    {
        // Reused for every report of the native downloader.
        private readonly AssetDownloadProgress assetDownloadProgressMessage = new AssetDownloadProgress();
        private readonly AssetDownloaded assetDownloadedMessage = new AssetDownloaded();
        private readonly AllAssetDownloaded allAssetDownloadedMessage = new AllAssetDownloaded();

        /// <summary>
        /// key|text lines handed to the native side for its notifications; built once.
        /// </summary>
        private string localizeStringDict;
    }
}
