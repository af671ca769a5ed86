/*
 * Message carrying a player number, target index, card ID and card game object.
 */
using EvtaRel;
using static EvtaRel.Card;
using Melvezo;

namespace ZenviRen.DuelScene
{
	public class MoveToUsedZoneMessage : MessageBase
	{
		public PlayerNo PlayerNo;
		public int TargetIndex;
		public int CardID;
		public UnityEngine.GameObject CardObject;
	}
}
