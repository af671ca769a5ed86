/*
 * Paralyzes a character for an optional duration. On add it queues a trigger, sets CanNotMove,
 * CanNotAttack and CanNotMatch, and marks the slot's character as changed. On remove it does the
 * same with the three flags cleared. The flags set and the flags cleared must stay the same set,
 * or one would outlast the condition.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class ParalysisCondition : Condition
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParalysisCondition(int sourceCardId, int conditionId, int? duration) : 
				base(sourceCardId, conditionId, duration)
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessAddCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Add));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, true));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotAttack, true));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMatch, true));
			// Queued after the flag changes, so the slot is marked changed once all three flags
			// are set.
			executions.Add(new SetSlotCharacterChanged(id));
			return executions;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Remove));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, false));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotAttack, false));
			executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMatch, false));
			// Queued after the flags are cleared, just as on add.
			executions.Add(new SetSlotCharacterChanged(id));
			return executions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new ParalysisCondition(this.SourceCardId, this.ConditionId, this.Duration);
		}
	}
}
