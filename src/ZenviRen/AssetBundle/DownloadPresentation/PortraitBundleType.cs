/*
 * Portrait bundle kinds, character or background, fixed at 0 and 1.
 */
namespace ZenviRen.AssetBundle.DownloadPresentation
{
	public enum PortraitBundleType
	{
		Character = 0,
		BG = 1
	}
}
