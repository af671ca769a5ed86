/*
 * Empty subclass whose type alone marks the flames step.
 */
using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class FlamesOfTheFaltineTriggerMessage_Remake : TriggerPresentationMessageBase
	{
	}
}
