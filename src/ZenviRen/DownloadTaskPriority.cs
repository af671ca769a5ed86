/*
 * Three download priorities, numbered 0 to 2 from Low to High, with Default in the middle.
 */
namespace ZenviRen
{
	public enum DownloadTaskPriority
	{
		Low,
		Default,
		High
	}
}
