/*
 * Duel status: PVE is 0, PVP is 1 and Count is 2.
 */
namespace ZenviRen.Protocol
{
	public enum DuelStatus
	{
		PVE,
		PVP,
		Count
	}
}
