/*
 * Sets the Poison flag on a character when the condition is added and clears it on a removal
 * trigger. Duration is passed to the base class and is kept by Clone.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel {

    public class PoisonCondition : Condition {

        public PoisonCondition(int sourceCardId, int conditionId, int? duration)
            : base(sourceCardId, conditionId, duration) {

        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(new SetCharacterFlag(id, CharacterFlag.Poison, true));
            return exes;
        }

        /// <summary>
        /// Only the flag is cleared here. The trigger handler queues no condition-removal
        /// execution.
        /// </summary>
        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(new SetCharacterFlag(id, CharacterFlag.Poison, false));
            return exes;
        }

        public override object Clone() {
            return new PoisonCondition(SourceCardId, ConditionId, Duration);
        }

    }
}
