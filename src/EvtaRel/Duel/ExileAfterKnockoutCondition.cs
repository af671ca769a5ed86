/*
 * When added to a character, this condition sets that character's ExileAfterKnockOut flag. It
 * defines no removal handler in this class.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
namespace EvtaRel.Duel {

    public class ExileAfterKnockoutCondition : Condition {
        public ExileAfterKnockoutCondition(int sourceId, int conditionId) : base(sourceId, conditionId) { }
        /// <summary>
        /// id is the character receiving the condition, and the flag is set on that id.
        /// </summary>
        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(new SetCharacterFlag(id, CharacterFlag.ExileAfterKnockOut, true));
            return exes;
        }
        public override object Clone() {
            return new ExileAfterKnockoutCondition(SourceCardId, ConditionId);
        }
    }
}
