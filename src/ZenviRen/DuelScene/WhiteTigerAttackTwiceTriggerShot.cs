/*
 * Queues the start effect and the attack-twice message from the source slot at the same offset,
 * with no targets. The shot is then extended by the trigger duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public class WhiteTigerAttackTwiceTriggerShot : TriggerShotBase
	{

	    public WhiteTigerAttackTwiceTriggerShot(TriggerPresentationData trigger, Slot from)
	    {
	        messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
	        messages.Add(duration, new WhiteTigerAttackTwiceTriggerMessage { From = from, Trigger = trigger });
	        duration += trigger.Duration;
	    }

	}
}
