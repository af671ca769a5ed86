/*
 * Queues a start effect that hit-blinks every target and a meteor strike message for the same
 * slots, neither with a source slot. The shot is then extended by the trigger duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class MeteorStrikeTriggerShot_Remake : TriggerShotBase
	{
		public MeteorStrikeTriggerShot_Remake(ZenviRen.Data.TriggerPresentationData trigger, List<Slot> targets)
		{
			messages.Add(duration,
				new TriggerStartEffect
				{
					Trigger = trigger,
					HitBlinkList = targets
				});

			messages.Add(duration,
				new MeteorStrikeTriggerMessage_Remake
				{
					Trigger = trigger,
					Targets = targets,
				});

			this.duration += trigger.Duration;
		}
	}
}
