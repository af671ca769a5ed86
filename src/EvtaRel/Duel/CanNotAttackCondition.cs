/*
 * Stops a character from attacking by setting its CanNotAttack flag on add and clearing it on
 * remove, each time after a Condition trigger execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public class CanNotAttackCondition : Condition
    {
        /// <summary>
        /// Duration is passed straight to Condition, and this class adds no state of its own.
        /// </summary>
        public CanNotAttackCondition(int sourceCardId, int conditionId, int? duration) : base(sourceCardId, conditionId, duration)
        {
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));
            executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotAttack, true));
            
            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));
            // Removal writes the flag as false directly rather than restoring a previous value.
            executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotAttack, false));
            
            return executions;
        }

        public override object Clone()
        {
            // Duration is passed through but ElapsedTurn is not copied, so the clone starts at 0
            // turns.
            return new CanNotAttackCondition(SourceCardId, ConditionId, Duration);
        }
    }
}
