/*
 * Card kinds: melee, range, event and leader; Count equals 4.
 */
namespace ZenviRen.Protocol
{
	public enum CardType
	{
		MeleeCharacterCard,
		RangeCharacterCard,
		EventCard,
		LeaderCard,
		Count
	}
}
