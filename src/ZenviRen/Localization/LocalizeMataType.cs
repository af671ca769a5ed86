/*
 * Kinds of localize metadata: version, comment, feature, sort order and file name.
 */
namespace ZenviRen.Localization
{
	public enum LocalizeMataType
	{
		Version,
		Comment,
		Feature,
		SortOrder,
		FileName
	}
}
