/*
 * Declares a trigger message type that adds no fields to TriggerPresentationMessageBase.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class NightmareTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
