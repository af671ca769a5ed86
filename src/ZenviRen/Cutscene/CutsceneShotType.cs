/*
 * A cutscene step is either a shot or a yield.
 */
namespace ZenviRen.Cutscene
{
	public enum CutsceneShotType
	{
		Shot,
		Yield
	}
}
