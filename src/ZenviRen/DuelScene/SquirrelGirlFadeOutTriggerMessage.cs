/*
 * Adds the id and name of the card that fades out.
 */
using EvtaRel;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class SquirrelGirlFadeOutTriggerMessage : TriggerPresentationMessageBase
	{
		public int CardID;
		public string CardName;
	}
}
