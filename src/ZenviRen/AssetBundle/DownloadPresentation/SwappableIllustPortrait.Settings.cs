using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public partial class SwappableIllustPortrait {
        /// <summary>
        /// Material for both images; when empty the bundle default below is used.
        /// </summary>
        [SerializeField] Material ImageMaterial;
        [SerializeField] string defaultPortraitImageMaterialPath = "Materials/PortraitImage";
        /// <summary>
        /// Texture height the card offsets were authored for.
        /// </summary>
        [SerializeField] Vector2 baseTextureSize = new Vector2(1024f, 1024f);
        [SerializeField] float Scale = 1f;
        [SerializeField] CardOffsetSetter cardOffsetSetter = new CardOffsetSetter();

        CardOffsetSetter CardOffsetSetter => cardOffsetSetter;
    }
}
