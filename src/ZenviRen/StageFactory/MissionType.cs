/*
 * Stage mission goals, from summoning and clearing enemies to attacking, defeating or defending
 * leaders, alliances, campaign and tutorial.
 */
namespace ZenviRen.StageFactory
{
	public enum MissionType
	{
		SummonCharacter,
		AllClearEnemy,
		AttackLeader,
		AttackLeaderWithValue,
		AttackLeaderOnce,
		DefeatLeader,
		DefeatEnemy,
		MaintainCharacter,
		MaintainLeaderHp,
		MoreCharacter,
		DefenceLeader,
		AllianceWithCharacter,
		AllianceWithTurret,
		Campaign,
		Tutorial
	}
}
