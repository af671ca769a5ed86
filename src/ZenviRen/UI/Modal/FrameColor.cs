/*
 * Modal frame colors: gray-blue by default, or red.
 */
namespace ZenviRen.UI.Modal
{
	public enum FrameColor
	{
		GrayBlue,
		Red
	}
}
