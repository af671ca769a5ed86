/*
 * Stops a character from moving. Attaching sets its CanNotMove flag and removing clears it; each
 * step is preceded by a Condition trigger execution and followed by a SetSlotCharacterChanged
 * execution for the same character id.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public class CanNotMoveCondition : Condition
    {
        public CanNotMoveCondition(int sourceCardId, int conditionId, int? duration) : base(sourceCardId, conditionId,
            duration)
        {
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));
            executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, true));
            // Added after the flag change in both hooks, so it follows the new flag value in the
            // returned order.
            executions.Add(new SetSlotCharacterChanged(id));

            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Remove));
            executions.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, false));
            executions.Add(new SetSlotCharacterChanged(id));

            return executions;
        }

        public override object Clone()
        {
            // Duration is passed through but ElapsedTurn is not copied, so the clone starts at 0
            // turns.
            return new CanNotMoveCondition(SourceCardId, ConditionId, Duration);
        }
    }
}
