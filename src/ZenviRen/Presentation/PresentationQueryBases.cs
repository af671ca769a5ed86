/*
 * Presentation queries that target a player, optionally narrowed to a slot.
 */
using EvtaRel;

namespace ZenviRen.Presentation
{
	public class PlayerQueryBase : PresentationQueryBase
	{
		public PlayerNo Player;
	}
	
	public class SlotQueryBase : PlayerQueryBase
	{
		public int SlotIndex;
		public SlotEnum SlotEnum;
	}
}
