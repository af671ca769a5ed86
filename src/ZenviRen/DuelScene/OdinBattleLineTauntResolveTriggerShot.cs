/*
 * Schedules the taunt-resolve start effect and message at the current time. After the trigger
 * duration, it merges the shot of each child execution in list order.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	public class OdinBattleLineTauntResolveTriggerShot : TriggerShotBase
	{
		/// <summary>
		/// The taunt resolves, then what it changed; targetLeader is not read.
		/// </summary>
		public OdinBattleLineTauntResolveTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, Leader targetLeader, EvtaRel.Duel.Execution.TriggerExecution execution, EvtaRel.Duel.Duel duel) : base(trigger)
		{
			messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
			messages.Add(duration, new OdinBattleLineTauntResolveTriggerMessage { Trigger = trigger, From = from });
			duration += trigger.Duration;
			foreach (var e in execution.Executions)
				MakeShotAndMerge(e, duel, ref duration);
			// Cleared after presenting, so the trigger execution is left holding no executions.
			execution.Executions.Clear();
		}
	}
}
