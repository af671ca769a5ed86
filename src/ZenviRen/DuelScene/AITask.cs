/*
 * Names the steps a duel AI can be given: swapping unusable cards, building card and move actions,
 * finding or defending lethal and battleline attacks, taking resources, filtering, choosing an
 * action, and ending the turn.
 */
namespace ZenviRen.DuelScene
{
	public enum AITask
	{
		ChangeUnusableCards,
		BuildCardActions,
		BuildMoveActions,
		BuildCardActionsForSpeciallMission,
		CheckNoticeRecruit,
		PrepareBattleLineAttack,
		FindLethalAction,
		DefendLethalBattleLineAttack,
		DefendBattleLineAttack,
		BattleLineAttack,
		TakeResource,
		TakeResourceIfNotFull,
		TakeResourceIfUnder3,
		FilterRecentAction,
		ChooseBestAction,
		TurnEnd,
		DoNothing
	}
}
