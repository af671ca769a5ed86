/*
 * Guild join limit: none, or by level.
 */
namespace ZenviRen.UI.Guild
{
	public enum LimitType
	{
		None,
		Level
	}
}
