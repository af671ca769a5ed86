/*
 * Flashes the targets and queues a CarImpactTriggerMessage at the same instant.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class CarImpactTriggerMessage : TriggerPresentationMessageBase
	{
	}
	
	public class ThrownCarTriggerShot : TriggerShotBase
	{
		public ThrownCarTriggerShot(List<Slot> targets, TriggerPresentationData trigger)
		{
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, new CarImpactTriggerMessage
			{
				Trigger = trigger,
				Targets = targets
			});

			// Length is the shared TriggerBasic constant, independent of the targets and of the
			// trigger's timing table.
			this.duration += PresentationTimingConstants.TriggerBasic;
		}
	}
}
