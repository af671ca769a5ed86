namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Rhino's move step: the plain move; the slots are not read.
	/// </summary>
	public class RhinoMoveCharacterShot : MoveCharacterShotBase
	{
		public RhinoMoveCharacterShot(EvtaRel.Duel.Execution.MoveCharacter exec, EvtaRel.Duel.Duel duel, Slot startSlot, Slot targetSlot)
		{
			AddMove(duel, exec.CardID, exec.StartSlotEnum, exec.TargetSlotEnum, exec.IsMessaging, exec.GetResourceCount);
		}
	}
}
