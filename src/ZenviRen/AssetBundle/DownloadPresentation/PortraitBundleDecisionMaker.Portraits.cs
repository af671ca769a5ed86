using System.Collections.Generic;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class PortraitBundleDecisionMaker
    {
        /// <summary>
        /// One decision is made per portrait, in this order.
        /// </summary>
        private List<SwappablePortrait> portraits;
    }
}
