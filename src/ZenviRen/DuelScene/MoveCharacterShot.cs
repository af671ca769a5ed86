/*
 * Wraps a single character move: the constructor forwards every argument to the base AddMove and
 * passes no move action.
 */
namespace ZenviRen.DuelScene
{
	/// <summary>
	/// The plain move step.
	/// </summary>
	public class MoveCharacterShot : MoveCharacterShotBase
	{
		public MoveCharacterShot(EvtaRel.Duel.Duel duel, int cardID, EvtaRel.SlotEnum startSlotEnum, EvtaRel.SlotEnum targetSlotEnum, bool isMessaging, int getResourceCount)
		{
			AddMove(duel, cardID, startSlotEnum, targetSlotEnum, isMessaging, getResourceCount);
		}
	}
}
