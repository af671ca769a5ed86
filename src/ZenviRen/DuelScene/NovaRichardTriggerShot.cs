/*
 * Queues a start effect flashing the targets and a NovaRichardTriggerMessage, both at the current
 * time.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class NovaRichardTriggerMessage : TriggerPresentationMessageBase
	{
	}
	
	public class NovaRichardTriggerShot : TriggerShotBase
	{
		public NovaRichardTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, new NovaRichardTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets
			});

			// Length is ThirdTargetStartTime plus a 0.1 pad regardless of how many targets there
			// are. For example, 0.9 becomes 1.0.
			this.duration += timing["ThirdTargetStartTime"] + 0.1f;
		}
	}
}
