/*
 * Card level-up data categories; Count equals 3, the number of real categories.
 */
namespace ZenviRen.Protocol
{
	public enum CardLevelUpDataCategory
	{
		Gold,
		Card,
		Exp,
		Count
	}
}
