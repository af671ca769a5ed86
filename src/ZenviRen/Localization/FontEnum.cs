/*
 * Font choices: Default first, then three named fonts.
 */
namespace ZenviRen.Localization
{
	public enum FontEnum
	{
		Default,
		AnimeAce2,
		BMDOHYEON,
		AmericanCaptain
	}
}
