/*
 * Duel outcomes: win, lose or concede; Count is 3.
 */
namespace ZenviRen.Protocol
{
	public enum PVPResult
	{
		Win,
		Lose,
		Concede,
		Count
	}
}
