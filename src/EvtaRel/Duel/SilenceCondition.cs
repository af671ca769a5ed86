/*
 * Stops a character from triggering while the condition is on it. Adding the condition queues an
 * Add trigger and sets CanNotTrigger. Removing it queues a Remove trigger and clears the flag.
 * Recovering only queues the Add trigger again, so the flag is left as it is.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;

namespace EvtaRel.Duel {

    public class SilenceCondition : Condition {

        public SilenceCondition(int sourceCardId, int conditionId)
            : base(sourceCardId, conditionId) {
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Add));
            // The trigger execution comes before the flag change in the list.
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotTrigger, true));
            return exes;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotTrigger, false));
            return exes;
        }
        /// <summary>
        /// Unlike ProcessAddCondition, this method does not touch CanNotTrigger.
        /// </summary>
        public override List<IExecution> ProcessRecoverCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Add));
            return exes;
        }

        /// <summary>
        /// A removal trigger only queues the removal executions. Clearing the flag is done in
        /// ProcessRemoveCondition.
        /// </summary>
        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            return exes;
        }

        public override object Clone() {
            return new SilenceCondition(SourceCardId, ConditionId);
        }
    }


}
