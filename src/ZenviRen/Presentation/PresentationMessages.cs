/*
 * Presentation messages that target a player, optionally narrowed to a slot.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
	public class PlayerMessageBase : PresentationMessageBase
	{
		public PlayerNo Player;
	}

	public class SlotMessageBase : PlayerMessageBase
	{
		public int SlotIndex;
		public SlotEnum SlotEnum;
	}
}
