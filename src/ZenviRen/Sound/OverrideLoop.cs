/*
 * Loop override: keep the default, Loop, or Single.
 */
namespace ZenviRen.Sound
{
	public enum OverrideLoop
	{
		Default,
		Loop,
		Single
	}
}
