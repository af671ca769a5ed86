/*
 * Queues a start effect and a SpiderGwenTriggerMessage carrying the shard counts and the board. It
 * then merges the trigger execution's inner executions at a fixed point inside the web timeline.
 * That merge uses a separate local clock, so the shot's own length comes only from the web
 * timings.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
	public class SpiderGwenTriggerMessage : TriggerPresentationMessageBase
	{
		public int ShardCount;
		public bool IsBattleLineAttack;
		public int ChangeShardCount;
	}

	public class SpiderGwenTriggerShot : TriggerShotBase
	{
		public SpiderGwenTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
			BattlefieldBoard hud, int shardCount,
			int changeShardCount, bool isBattleLineAttack, Duel duel, TriggerExecution execution)
		{
			Dictionary<string, float> timing = trigger.TriggerTiming;

			this.messages.Add(this.duration, new TriggerStartEffect
			{
				From = @from,
				Trigger = trigger,
				EffectBlinkList = targets
			});

			this.messages.Add(this.duration, new SpiderGwenTriggerMessage
			{
				From = @from,
				Trigger = trigger,
				Targets = targets,
				BattlefieldBoard = hud,
				ShardCount = shardCount,
				ChangeShardCount = changeShardCount,
				IsBattleLineAttack = isBattleLineAttack
			});

			// The merge point is when the web reaches the slot plus OnHitResourceDelay. For
			// example, 0.3 + 0.4 + 0.2 puts the inner shots at 0.9.
			float timeToShotAndMerge = timing["EffectStartTime"] +
			                           timing["WebToSlotDuration"] +
			                           timing["OnHitResourceDelay"];
			
			// Each merge receives timeToShotAndMerge by reference, so the inner shots chain on
			// that local clock while this.duration stays untouched.
			foreach (var innerExecution in execution.Executions)
			{
				this.MakeShotAndMerge(innerExecution, duel, ref timeToShotAndMerge);
			}
			
			// After this call, the execution passed in holds no inner executions.
			execution.Executions.Clear();
			
			// Example: EffectStartTime 0.3, WebToSlotDuration 0.4, WebHoldDuration 0.5 and
			// WebReturnDuration 0.2 give 1.4 in all.
			this.duration += timing["EffectStartTime"] + timing["WebToSlotDuration"] +
			                           timing["WebHoldDuration"];
			this.duration += timing["WebReturnDuration"];
		}
	}
}
