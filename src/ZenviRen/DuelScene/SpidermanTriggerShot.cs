/*
 * Blinks the targets and waits WebShootStartTime. It then queues a SpiderWebToCharacterMessage
 * carrying the trigger's Spiderweb projectile, so the receiver and the shot length agree on flight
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
	public class SpiderWebToCharacterMessage : TriggerPresentationMessageBase
	{
		public ProjectileBaseData PresentationData;
	}

	public class SpiderWebToSlotMessage : TriggerPresentationMessageBase
	{
		public ProjectileBaseData PresentationData;
	}
	
	public class SpidermanTriggerShot : TriggerShotBase
	{
		public SpidermanTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			ProjectileBaseData webProjectile = trigger.ProjectileData.GetData(ProjectileType.Spiderweb);
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				EffectBlinkList = targets
			});

			// The web message is queued after this delay, not together with the start effect.
			this.duration += trigger.TriggerTiming["WebShootStartTime"];

			this.messages.Add(this.duration, new SpiderWebToCharacterMessage
			{
				From = @from,
				Trigger = trigger,
				Targets = targets,
				PresentationData = webProjectile
			});

			// One flight plus the hold. WebShootStartTime 0.3, web Duration 0.4 and HoldDuration
			// 0.5 make 1.2 in total.
			this.duration += webProjectile.Duration +
			                           trigger.TriggerTiming["HoldDuration"];
		}
	}
}
