/*
 * Battlefield music moods: normal, danger for either side, winning or losing.
 */
namespace ZenviRen.Sound
{
	public enum BattlefieldMusic
	{
		Normal,
		UserDanger,
		OppDanger,
		UserWinning,
		UserLosing
	}
}
