/*
 * Gives the scheduler its portrait list and gives PortraitBundleSetElement a constructor that
 * pairs a portrait with a card bundle name.
 */
using System.Collections.Generic;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class PortraitPresentationScheduler
    {
        /// <summary>
        /// The portraits this scheduler plays, in wave order.
        /// </summary>
        private List<SwappablePortrait> portraits;
    }

    public partial class PortraitBundleSetElement
    {
        /// <summary>
        /// Both arguments are stored exactly as given, without any null check.
        /// </summary>
        public PortraitBundleSetElement(SwappablePortrait bindedPortrait, string cardAssetBundleName)
        {
            BindedPortrait = bindedPortrait;
            CardAssetBundleName = cardAssetBundleName;
        }
    }
}
