/*
 * Queues a start effect and a ShootArrowMessage together at the current time. The message is
 * handed the Default projectile, so the receiver and this shot's length use the same flight time.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public class ShootArrowMessage : TriggerPresentationMessageBase
	{
		public ProjectileBaseData ProjectileData;
	}
	
	public class HawkeyeTriggerShot : TriggerShotBase
	{
		public HawkeyeTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, string fromName)
		{
			// The projectile comes from the global presentation data, not from the trigger's own
			// projectile table.
			ProjectileBaseData shootProjectile =
				PresentationDataRepository.Data.ProjectileData.GetData(ProjectileType.Default);

			Dictionary<string, float> timing = trigger.TriggerTiming;

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				HitBlinkList = targets
			});
			
			this.messages.Add(this.duration, new ShootArrowMessage
			{
				From = @from,
				Trigger = trigger,
				Targets = targets,
				ProjectileData = shootProjectile
			});

			// One projectile flight is counted, not one per target. ProjectileStartTime 0.4 and
			// projectile Duration 0.5 give 0.4 + 0.5 + 0.1 = 1.0 for any number of targets.
			this.duration += timing["ProjectileStartTime"] + shootProjectile.Duration + 0.1f;
		}
	}
}
