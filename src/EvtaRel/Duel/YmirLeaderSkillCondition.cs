/*
 * Locks a character with CanNotTrigger, CanNotMove and CanNotMatch for an optional duration. Add
 * and remove queue triggers keyed by a fixed string in place of the source card id, and they set
 * or clear all three flags. ProcessMatched queues the condition's removal. Recovery only repeats
 * the Add trigger, and Clone keeps ElapsedTurn.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
namespace EvtaRel.Duel {

    public class YmirLeaderSkillCondition : Condition {

        public YmirLeaderSkillCondition(int sourceCardId, int conditionId, int? duration)
            : base(sourceCardId, conditionId, duration) {

        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            // This overload of CreateConditionTriggerExecution takes a string. The add, remove and
            // recover handlers all pass the same literal.
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, "YmirYmir", ConditionId, id, ConditionStatus.Add));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotTrigger, true));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, true));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMatch, true));
            return exes;
        }

        /// <summary>
        /// Being matched queues this condition's removal, even though the condition sets
        /// CanNotMatch.
        /// </summary>
        public override List<IExecution> ProcessMatched(Duel duel, int id) {
            var exes = new List<IExecution>();  
            exes.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            return exes;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, "YmirYmir", ConditionId, id, ConditionStatus.Remove));
            // Each flag set in ProcessAddCondition is cleared here, in the same order.
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotTrigger, false));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMove, false));
            exes.Add(new SetCharacterFlag(id, CharacterFlag.CanNotMatch, false));
            return exes;
        }

        /// <summary>
        /// Recovery does not set the three flags again.
        /// </summary>
        public override List<IExecution> ProcessRecoverCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, "YmirYmir", ConditionId, id, ConditionStatus.Add));
            return exes;
        }

        public override object Clone() {
            var c = new YmirLeaderSkillCondition(SourceCardId, ConditionId, Duration); 
            // ElapsedTurn is copied by hand because the constructor does not take it.
            c.ElapsedTurn = ElapsedTurn;
            return c;

        }

    }
}
