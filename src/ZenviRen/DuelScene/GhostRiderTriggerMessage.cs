/*
 * Message for the GhostRider trigger, adding a reverse flag and an origin slot.
 */
using EvtaRel;

using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
	public class GhostRiderTriggerMessage : TriggerPresentationMessageBase
	{
        public bool Reverse;
        public Slot OriginSlot;
	}
}
