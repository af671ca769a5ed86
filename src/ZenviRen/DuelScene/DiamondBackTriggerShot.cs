/*
 * Lays out a knife-throw trigger. A start effect and a DiamondBackTriggerMessage go out at the
 * current time, and a ranged-attack message follows after DiamondEffectStartTime. Last comes a
 * ThrowKnifeMessage, whose placement depends on the knife's fire timing. The knife's backstep,
 * advance and return timings come from the Default card presentation data. They are folded into
 * the shot length alongside the per-target effect time.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	public class DiamondBackTriggerMessage : TriggerPresentationMessageBase
	{
		public float HitEffectStartDelay;
	}
	public class ThrowKnifeMessage : TriggerPresentationMessageBase
	{
	}
	public class DiamondbackTriggerShot : TriggerShotBase
	{
		public DiamondbackTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			int fromId, TriggerType type)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;
			// Knife timings come from the shared Default entry, not from the trigger itself.
			RangeAttack knife = CardDataRepository.GetCardPresentationData("Default").Common.RangeCommonData
				.GetData(ProjectileType.Knife);

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				HitBlinkList = targets
			});

			this.messages.Add(this.duration, new DiamondBackTriggerMessage
			{
				From = @from,
				Trigger = trigger
			});

			// Knock-out triggers add a groggy effect at the same instant as the start effect.
			if (type == TriggerType.KnockOut)
			{
				this.messages.Add(this.duration,
					new TriggerGroggyEffect {From = @from, Trigger = trigger});
			}

			this.duration += timing["DiamondEffectStartTime"];

			// Only the first target's slot is sent, so targets must hold at least one slot or the
			// index throws.
			this.messages.Add(this.duration, new CharacterRangeAttackMessage
			{
				CardID = fromId,
				PresentationData = knife,
				TargetSlotEnum = (int) targets[0].SlotEnum
			});

			// A disabled backstep contributes zero time.
			float backStep = knife.Backstep.UseBackstep ? knife.Backstep.BackstepDuration : 0.0f;
			
			// With SameTimeOnAdvanceEnd the knife leaves right after the backstep, and the fire
			// action is counted together with the return. Otherwise the fire action is waited out
			// before the throw. Example: backstep 0.2, fire 0.3, return 0.4, EachTargetDelay 0.1
			// and two targets give an effect time of 0.3. This branch throws at +0.2 and adds
			// max(0.3, 0.7). The other throws at +0.5 and adds max(0.3, 0.4). Both end at +0.9.
			if (knife.Advance.FireTiming == FireTiming.SameTimeOnAdvanceEnd)
			{
				this.duration += backStep;
				this.messages.Add(this.duration, new ThrowKnifeMessage
				{
					From = @from,
					Targets = targets,
					Trigger = trigger
				});
				
				// EachTargetDelay is read with GetOrDefault here, unlike the indexer used for the
				// other timing keys.
				var effectTime = 0.1f + timing.GetOrDefault("EachTargetDelay") * targets.Count;
				var returnTime = knife.Advance.FireActionDuration + knife.Return.ReturnDuration;

				// Whichever runs longer, the target effects or the knife's remaining motion, sets
				// how far the shot advances.
				this.duration += Mathf.Max(effectTime, returnTime);
			}
			else
			{
				this.duration += backStep;
				this.duration += knife.Advance.FireActionDuration;
				this.messages.Add(this.duration, new ThrowKnifeMessage
				{
					From = @from,
					Targets = targets,
					Trigger = trigger
				});
				
				var effectTime = 0.1f + timing.GetOrDefault("EachTargetDelay") * targets.Count;
				var returnTime = knife.Return.ReturnDuration;

				this.duration += Mathf.Max(effectTime, returnTime);
			}
			
			// PostDelay is added after either branch.
			this.duration += timing["PostDelay"];
		}
	}
}
