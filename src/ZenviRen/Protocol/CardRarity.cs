/*
 * Card rarities from Common to Legendary; Count equals 5.
 */
namespace ZenviRen.Protocol
{
	public enum CardRarity
	{
		Common,
		Uncommon,
		Rare,
		Epic,
		Legendary,
		Count
	}
}
