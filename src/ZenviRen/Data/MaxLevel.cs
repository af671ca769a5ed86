/*
 * Five levels: not used, then dev, test, stage and release.
 */
namespace ZenviRen.Data
{
	public enum MaxLevel
	{
		NotUsed,
		Dev,
		Test,
		Stage,
		Release
	}
}
