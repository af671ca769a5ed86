/*
 * Combat presentation kind: melee, range, or none.
 */
namespace ZenviRen.Data
{
	public enum CombatPresentationType
	{
		Melee,
		Range,
		None
	}
}
