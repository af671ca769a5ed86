/*
 * Queues a target-blinking start effect and a HeliCarrierStrikeTriggerMessage at the same instant,
 * with no source slot. It then extends the shot by the trigger's Duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class HeliCarrierStrikeTriggerMessage : TriggerPresentationMessageBase
	{
		/// <summary>
		/// The slot the strike is centred on, passed alongside the full target list.
		/// </summary>
		public Slot CenterTarget;
	}

	public class HelicarrierStrikeTriggerShot : TriggerShotBase
	{
		public HelicarrierStrikeTriggerShot(List<Slot> targets, Slot centerTarget, TriggerPresentationData trigger)
		{
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, new HeliCarrierStrikeTriggerMessage
			{
				Targets = targets,
				CenterTarget = centerTarget,
				Trigger = trigger
			});

			// Length ignores both the target count and TriggerTiming.
			this.duration += trigger.Duration;
		}
	}
}
