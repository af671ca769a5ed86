/*
 * Gives a character a fixed HP bonus. On add it queues a trigger and then an HP enhance of
 * HpEnhance. On remove it queues a trigger and, only if the character is still found with HP above
 * zero, the opposite enhance. The JsonConstructor attribute makes Newtonsoft use this constructor,
 * with duration defaulting to null.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class HpEnhanceCondition : Condition
	{
		
		[JsonProperty]
		public readonly int HpEnhance;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[JsonConstructor]
		public HpEnhanceCondition(int sourceCardId, int conditionId, int hpEnhance, int? duration = null) : 
				base(sourceCardId, conditionId, duration)
		{
			this.HpEnhance = hpEnhance;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> ProcessAddCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Add));
			executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, id, this.HpEnhance, true));
			return executions;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.List<EvtaRel.Duel.Execution.IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Remove));
			
			Character character = duel.Battlefield.FindCharacter(id);
			// With HpEnhance 3 and the character at 0 HP, only the Remove trigger is queued. No -3
			// is applied.
			if (character != null && character.GetHp() > 0)
			{
				// The bonus is reversed by negating it, so 3 becomes -3.
				executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, id, -this.HpEnhance, true));
			}
			
			return executions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new HpEnhanceCondition(this.SourceCardId, this.ConditionId, this.HpEnhance, this.Duration);
		}
	}
}
