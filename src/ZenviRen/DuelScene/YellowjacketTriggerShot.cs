/*
 * Blinks the targets, then queues a BeamToCharacterMessage tagged with the caster's player number
 * after a fixed delay.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class BeamToCharacterMessage : TriggerPresentationMessageBase
	{
		public PlayerNo MyPlayerNo;
	}

	public class YellowjacketTriggerShot : TriggerShotBase
	{
		public YellowjacketTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			PlayerNo myPlayerNo)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			// This 0.6 is hard-coded rather than read from the trigger's timing.
			this.duration += 0.6f;

			this.messages.Add(this.duration, new BeamToCharacterMessage
			{
				From = @from,
				Trigger = trigger,
				Targets = targets,
				MyPlayerNo = myPlayerNo
			});

			// Example: BeamStartTime 0.4 and EachTargetDelay 0.1 with three targets add 0.4 + 0.3
			// + 0.1 = 0.8, for 1.4 in all.
			this.duration +=
				timing["BeamStartTime"] + targets.Count * timing["EachTargetDelay"] + 0.1f;
		}
	}
}
