/*
 * Four corner placements for a character box, the top pair first and then the bottom pair.
 */
namespace ZenviRen.Cutscene
{
	public enum CharacterBoxPlacement
	{
		LeftTop,
		RightTop,
		LeftBottom,
		RightBottom
	}
}
