/*
 * How shots are grouped: none, play in parallel, play before trigger execution, or trigger shot.
 */
namespace ZenviRen.Presentation
{
	public enum ShotGroupType
	{
		None,
		PlayParallel,
		PlayBeforeTriggerExecution,
		TriggerShot
	}
}
