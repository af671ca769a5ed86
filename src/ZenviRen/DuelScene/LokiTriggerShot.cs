/*
 * Queues a start effect and a LokiTriggerMessage at the same instant. It then lengthens the shot
 * only by ChangeUIStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class LokiTriggerMessage : TriggerPresentationMessageBase
	{		
	}
	
	public class LokiTriggerShot : TriggerShotBase
	{
		public LokiTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;

			// Targets go to EffectBlinkList here, not to HitBlinkList as most shots in this set
			// use.
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				EffectBlinkList = targets
			});

			// Loki Character 한테 메시지 보내기
			this.messages.Add(this.duration, new LokiTriggerMessage 
			{
				From = from,
				Trigger = trigger,
				Targets = targets
			});

			// Target count does not affect the length.
			this.duration += timing["ChangeUIStartTime"];
		}
	}
}
