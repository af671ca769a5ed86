/*
 * Schedules a start effect that flashes the targets and a BaronsStrikeTriggerMessage at the shot's
 * current time offset. It then lengthens the shot by an amount that grows with the number of
 * targets.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class BaronsStrikeTriggerMessage : TriggerPresentationMessageBase
	{
	}
	
	public class BaronsStrikeTriggerShot : TriggerShotBase
	{
		public BaronsStrikeTriggerShot(List<Slot> targets, TriggerPresentationData trigger)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, new BaronsStrikeTriggerMessage
			{
				Trigger = trigger,
				Targets = targets
			});

			// Example: EffectStartTime 0.5, EachTargetDelay 0.2 with three targets and FinalDelay
			// 0.3 give 0.5 + 0.6 + 0.1 + 0.3 = 1.5. A timing key missing from the dictionary
			// throws KeyNotFoundException.
			this.duration += timing["EffectStartTime"] + (timing["EachTargetDelay"] * targets.Count) +
			                           0.1f + timing["FinalDelay"];
		}
	}
}
