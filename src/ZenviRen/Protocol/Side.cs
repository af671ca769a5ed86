/*
 * Card sides with General first; Count is 5.
 */
namespace ZenviRen.Protocol
{
	public enum Side
	{
		General,
		Cosmic,
		Enhanced,
		Tech,
		Mystic,
		Count
	}
}
