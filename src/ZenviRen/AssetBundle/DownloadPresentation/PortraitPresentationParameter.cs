using Sirenix.OdinInspector;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /// <summary>
    /// Serializable so the fade setting can be edited in the inspector as part of a containing
    /// asset.
    /// </summary>
    [System.Serializable]
    public class PortraitPresentationParameter
    {
        [LabelText("이미지 페이딩 지속시간")]
        public float FadeDuration = 0.5f;
    }
}
