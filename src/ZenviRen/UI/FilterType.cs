/*
 * Fields a card list can be filtered by, from cost to season.
 */
namespace ZenviRen.UI
{
	public enum FilterType
	{
		Cost,
		Rarity,
		Star,
		Level,
		CardType,
		Synergy,
		Ability,
		Season
	}
}
