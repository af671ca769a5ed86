/*
 * Deals damage over time. At the end-turn begin phase, if the id still resolves to a battlefield
 * slot, it queues a trigger and then damage of the fixed amount with AttackedType.Debuff.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class BleedingCondition : Condition
	{
		
		private readonly int damage;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BleedingCondition(int sourceCardId, int conditionId, int damage) : 
				base(sourceCardId, conditionId, null)
		{
			this.damage = damage;
		}
		
		// [Feature] 효과 유지 턴 종료 시 발동되는 지속 효과
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			
			Slot slot = duel.Battlefield.FindSlot(id);
			// When no slot is found, the list comes back empty, with no trigger and no damage.
			if (slot != null)
			{
				executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Add));
				executions.AddRange(DuelCalculator.CreateDamageExecutions(duel, this.SourceCardId, id, this.damage, true, AttackedType.Debuff, true));
			}
			
			return executions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			BleedingCondition c = new BleedingCondition(this.SourceCardId, this.ConditionId, this.damage);
			// ElapsedTurn is copied so the clone continues the same turn count.
			c.ElapsedTurn = this.ElapsedTurn;
			return c;
		}
	}
}
