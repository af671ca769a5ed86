/*
 * Copies three start times from the trigger into a ThorThunderMessage and queues it together with
 * a start effect. The shot is then sized from the hit time.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class ThorThunderMessage : TriggerPresentationMessageBase
	{
		public float ThorEffectStartTime;
		public float ThunderShootStartTime;
		public float HitEffectStartTime;
	}
	
	public class ThorTriggerShot : TriggerShotBase
	{
		public ThorTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			// Built first but queued after the start effect; both go in at the same time offset.
			ThorThunderMessage message = new ThorThunderMessage
			{
				From = from,
				Targets = targets,
				Trigger = trigger,
				ThorEffectStartTime = timing["ThorEffectStartTime"],
				ThunderShootStartTime = timing["ThunderShootStartTime"],
				HitEffectStartTime = timing["HitEffectStartTime"]
			};

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});
				
			this.messages.Add(this.duration, message);

			// Only HitEffectStartTime sets the length. At 0.8 the shot grows by 0.9, whatever the
			// other two start times are.
			this.duration += timing["HitEffectStartTime"] + 0.1f;
		}
	}
}
