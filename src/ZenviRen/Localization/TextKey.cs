namespace ZenviRen.Localization
{
    /// <summary>
    /// 코드에서 직접 찾는 현지화 키 (번들 로딩 화면의 설명 문구).
    /// </summary>
    public static class TextKey
    {
        public const string AssetBundleDownloading = "Text/AssetBundle/Downloading";
        public const string AssetBundleInitializing = "Text/AssetBundle/Initializing";
        public const string AssetBundleLoading = "Text/AssetBundle/Loading";
    }
}
