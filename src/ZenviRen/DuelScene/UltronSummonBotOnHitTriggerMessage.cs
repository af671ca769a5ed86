/*
 * Empty subclass whose type alone marks Ultron's bot-summon hit moment.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class UltronSummonBotOnHitTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
