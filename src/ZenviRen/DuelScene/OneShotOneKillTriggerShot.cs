/*
 * Flashes the targets and queues a OneShotOneKillMessage at the same instant. It then advances by
 * a shared constant.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class OneShotOneKillMessage : TriggerPresentationMessageBase
	{
	}
	
	public class OneShotOneKillTriggerShot : TriggerShotBase
	{
		public OneShotOneKillTriggerShot(List<Slot> targets, TriggerPresentationData trigger)
		{
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				Trigger = trigger,
				HitBlinkList = targets
			});
			
			// Only Targets is set on this message; Trigger and From are left unassigned.
			this.messages.Add(this.duration, new OneShotOneKillMessage
			{
				Targets = targets
			});

			// Uses the shared TriggerBasic constant instead of per-trigger timing.
			this.duration += PresentationTimingConstants.TriggerBasic;
		}
	}
}
