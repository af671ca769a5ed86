/*
 * Two backstep movement styles: backstep or floating.
 */
namespace ZenviRen.Data
{
	public enum BackstepType
	{
		Backstep,
		Floating
	}
}
