/*
 * Ten supported languages; English is value 0 and so the default.
 */
namespace ZenviRen.Localization
{
	public enum Language
	{
		English,
		Korean,
		Traditional_Chinese,
		Simplified_Chinese,
		Japanese,
		German,
		Spanish,
		French,
		Thai,
		Portuguese
	}
}
