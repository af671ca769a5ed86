/*
 * Queues a start effect and a MissileToCharacterMessage together. It then sizes the shot from
 * hover time, staggered launches and one missile's flight.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class MissileToCharacterMessage : TriggerPresentationMessageBase
	{
		public float EachMissileDelay;
		public bool BounceUp;	
	}

	public class IronManTriggerShot : TriggerShotBase
	{
		public IronManTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			bool bounceUp)
		{
			// Missile data is read from the trigger's own projectile table.
			ProjectileBaseData missile = trigger.ProjectileData.GetData(ProjectileType.Missile);
			Dictionary<string, float> timing = trigger.TriggerTiming;
			
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			// EachMissileDelay is read once into the message and again for the length below, so
			// both use the same stagger.
			this.messages.Add(this.duration, new MissileToCharacterMessage
			{
				From = @from,
				Trigger = trigger,
				Targets = targets,
				EachMissileDelay = timing["EachMissileDelay"],
				BounceUp = bounceUp
			});

			// Example: FloatingDuration 0.5, EachMissileDelay 0.2 with four targets and missile
			// Duration 0.6 give 0.5 + 0.8 + 0.6 + 0.1 = 2.0.
			this.duration += timing["FloatingDuration"] + timing["EachMissileDelay"] * targets.Count +
			                         missile.Duration + 0.1f;
		}
	}
}
