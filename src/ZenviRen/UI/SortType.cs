/*
 * Card sort keys from name to upgradeable, with None last.
 */
namespace ZenviRen.UI
{
	public enum SortType
	{
		Name,
		Level,
		Rarity,
		Star,
		Cost,
		Atk,
		Hp,
		AtkHp,
		Season,
		GetTime,
		Upradeable,
		None
	}
}
