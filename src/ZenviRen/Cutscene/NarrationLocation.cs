/*
 * Where narration text sits on screen: top, center or bottom.
 */
namespace ZenviRen.Cutscene
{
	public enum NarrationLocation
	{
		Top,
		Center,
		Bottom
	}
}
