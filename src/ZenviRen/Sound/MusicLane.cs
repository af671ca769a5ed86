/*
 * Three music lanes: left, center and right.
 */
namespace ZenviRen.Sound
{
	public enum MusicLane
	{
		Left,
		Center,
		Right
	}
}
