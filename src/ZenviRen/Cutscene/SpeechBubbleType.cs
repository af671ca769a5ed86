/*
 * Speech bubble styles: six fixed ones, with Auto as the last option.
 */
namespace ZenviRen.Cutscene
{
	public enum SpeechBubbleType
	{
		Talk,
		Think,
		Shout,
		Radios,
		ShoutNegative,
		Machine,
		Auto
	}
}
