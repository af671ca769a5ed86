using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// The Squirrel Girl battle line attack on the enemy leader (targetLeader is not read).
	/// </summary>
	public class SquirrelGirlBattleLineAttackTriggerShot : TriggerShotBase
	{
		/// <summary>
		/// The trigger start, for the trigger's time, then what the trigger changed.
		/// </summary>
		public SquirrelGirlBattleLineAttackTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from, Leader targetLeader, EvtaRel.Duel.Execution.TriggerExecution execution) : base(trigger)
		{
			var duel = Melvezo.GameSystem.FindModule<DuelModule>().Duel;
			messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
			duration += trigger.Duration;
			foreach (var e in execution.Executions)
				MakeShotAndMerge(e, duel, ref duration);
			execution.Executions.Clear();
		}
	}
}
