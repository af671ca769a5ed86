/*
 * Hands a character to another player for an optional duration. On add it queues a trigger and
 * then gives control to TargetController. On remove it queues a trigger and then gives control
 * back to the character's Owner.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class ControlCondition : Condition
	{
		
		[JsonProperty]
		public readonly PlayerNo TargetController;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ControlCondition(int sourceCardId, int conditionId, int? duration, PlayerNo targetController) : 
				base(sourceCardId, conditionId, duration)
		{
			this.TargetController = targetController;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessAddCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Add));
			// Control goes to TargetController whoever held the character before.
			executions.Add(new SetCharacterController(id, this.TargetController, true));
			return executions;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			
			// FindCharacter returns null if the character has left the battlefield; control is then
			// not changed.
			Character character = duel.Battlefield.FindCharacter(id);
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceCardId, this.ConditionId, id, ConditionStatus.Remove));
			if (character != null)
			{
				// Control goes back to the Owner, not to any different controller the character
				// had before this condition was added.
				executions.Add(new SetCharacterController(id, character.Owner, true));
			}
			return executions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// Only the constructor values are carried into the clone.
			return new ControlCondition(this.SourceCardId, this.ConditionId, this.Duration, this.TargetController);
		}
	}
}
