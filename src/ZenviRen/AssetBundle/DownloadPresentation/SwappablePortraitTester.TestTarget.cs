using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation {
    public partial class SwappablePortraitTester {
        /// <summary>
        /// The portrait whose generated children ClearChildren removes.
        /// </summary>
        [SerializeField] SwappablePortrait TestTarget;
    }
}
