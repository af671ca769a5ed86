/*
 * Duel kinds; Count is 6, one past Challenge.
 */
namespace ZenviRen.Protocol
{
	public enum DuelType
	{
		Friend,
		Instant,
		Single,
		Ranking,
		RankingAI,
		Challenge,
		Count
	}
}
