/*
 * Stage progress: cleared, not cleared, or to clear; Cleared is the default.
 */
namespace ZenviRen
{
	public enum StageState
	{
		Cleared,
		NotCleared,
		ToClear
	}
}
