/*
 * Card pool sources; Count equals 3, one past MyDeck.
 */
namespace ZenviRen.Protocol
{
	public enum CardPoolType
	{
		Season,
		List,
		MyDeck,
		Count
	}
}
