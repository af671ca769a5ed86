/*
 * Who combat data belongs to: a character, the leader, or none.
 */
namespace ZenviRen.DuelScene
{
	public enum CombatDataType
	{
		Character,
		Leader,
		None
	}
}
