/*
 * Builds a shot that flashes the targets and waits MoveStartTime. It then queues a
 * CaptainAmericaTriggerMessage from the from slot. The shot's length then grows by a fixed share
 * per target plus a closing return time.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.DuelScene
{
	public class CoulsonSwapMessage : TriggerPresentationMessageBase
	{
	}
	public class CaptainAmericaTriggerMessage : TriggerPresentationMessageBase
	{
		public float EachTargetDuration;
		public Ease ShieldEase;
	}
	
	public class CaptainAmericaShot : TriggerShotBase
	{
		public CaptainAmericaShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
		{
			// Shuffle is called on the caller's own list before either message is built, and that
			// same list object is then given to both messages.
			targets.Shuffle();
			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.duration  += trigger.TriggerTiming["MoveStartTime"];
			
			this.messages.Add(this.duration, new CaptainAmericaTriggerMessage
			{
				From = from,
				Trigger = trigger,
				Targets = targets
			});

			// Example: MoveStartTime 0.3, EachTargetDuration 0.25 with four targets and
			// ReturnToCapDuration 0.5 make the shot 0.3 + 1.0 + 0.5 = 1.8 long.
			this.duration += trigger.TriggerTiming["EachTargetDuration"] * targets.Count;
			this.duration += trigger.TriggerTiming["ReturnToCapDuration"];
		}
	}
}
