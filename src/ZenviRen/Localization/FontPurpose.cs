/*
 * Font purpose: comics text, or Other, which is the default.
 */
namespace ZenviRen.Localization
{
	public enum FontPurpose
	{
		Other,
		Comics
	}
}
