/*
 * Defines two shots. DraxArtherTriggerShot plays only a start effect and lasts the trigger's
 * Duration. FrenzyTargetsTriggerShot drops the source slot from the targets, blinks the rest and
 * queues a DraxFranzyTriggerMessage for them.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class DraxFranzyTriggerMessage : TriggerPresentationMessageBase
	{
	}

	public class DraxArtherTriggerShot : TriggerShotBase
	{
	    public DraxArtherTriggerShot(TriggerPresentationData trigger, Slot from)
	    {
	        messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
	        duration += trigger.Duration;
	    }

	}

	public class FrenzyTargetsTriggerShot : TriggerShotBase
	{
		public FrenzyTargetsTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			
			// List.Remove deletes the first slot equal to from in the caller's own list, so both
			// messages and the caller see it gone. If from is absent, nothing changes.
			targets.Remove(from);

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				EffectBlinkList = targets,
				Trigger = trigger
			});

			this.messages.Add(this.duration, new DraxFranzyTriggerMessage
			{
				Trigger = trigger,
				Targets = targets
			});

			// Shot length is just IncreseStatusStartTime, whatever the target count.
			this.duration += timing["IncreseStatusStartTime"];
		}
	}
}
