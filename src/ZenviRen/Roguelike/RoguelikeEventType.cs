/*
 * Roguelike event kinds: four kinds of duel, then rest, deck revision, power-up and unknown.
 */
namespace ZenviRen.Roguelike
{
	public enum RoguelikeEventType
	{
		DuelNormal,
		DuelMinorBoss,
		DuelMainBoss,
		DuelAvoidable,
		Rest,
		ReviseDeck,
		PowerUp,
		Unknown
	}
}
