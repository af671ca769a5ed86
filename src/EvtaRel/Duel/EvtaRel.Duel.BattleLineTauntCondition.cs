/*
 * A taunt condition with no duration. Its add and remove each queue one trigger execution, which
 * goes to the controller of the card found by id rather than to the id itself. DamageList starts
 * empty, and nothing here fills it.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class BattleLineTauntCondition : Condition
	{
		
		public List<KeyValuePair<int, int>> DamageList { get; set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BattleLineTauntCondition(int sourceCardId, int conditionId) : 
				base(sourceCardId, conditionId, null)
		{
			this.DamageList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>>();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessAddCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();

			// The id is resolved as a card description, and only its Controller is passed on to
			// the trigger.
			CardDesc attacker = duel.FindCardDesc(id);
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, attacker.Controller, ConditionStatus.Add));
			return executions;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();

			// Removal uses the same lookup as add, so both triggers go to the card's current
			// controller.
			CardDesc attacker = duel.FindCardDesc(id);
			
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, attacker.Controller, ConditionStatus.Remove));
			return executions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			BattleLineTauntCondition c = new BattleLineTauntCondition(this.SourceCardId, this.ConditionId);
			// The clone and the original share one DamageList object, so entries added through
			// either one show in both.
			c.DamageList = this.DamageList;
			return c;
		}
	}
}
