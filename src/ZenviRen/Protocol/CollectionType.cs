/*
 * Collection groups; Count is 5, one past Minion.
 */
namespace ZenviRen.Protocol
{
	public enum CollectionType
	{
		TeamCard,
		SeasonCard,
		SpecialCard,
		SpecialStar,
		Minion,
		Count
	}
}
