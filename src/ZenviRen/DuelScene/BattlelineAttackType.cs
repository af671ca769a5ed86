/*
 * Battleline attack options: three that disable a popup or a panel, and one that reuses the last
 * character panel.
 */
namespace ZenviRen.DuelScene
{
	public enum BattlelineAttackType
	{
		DisableLeaderPopup,
		DisableGroupPanel,
		DisableCharacterPanel,
		UseLastCharacterPanel
	}
}
