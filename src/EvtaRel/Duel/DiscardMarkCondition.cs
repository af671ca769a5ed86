/*
 * A mark whose stack count goes back to zero when the end-turn begin phase is processed. It also
 * keeps a Target string.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {

    public partial class DiscardMarkCondition : StackCondition {
        public readonly string Target;
        public DiscardMarkCondition(int sourceCardId, int conditionId, string target, int? stackMaxCount) : base(sourceCardId, conditionId, stackMaxCount) { Target = target; }
        /// <summary>
        /// The reset always uses this condition's own source and condition ids, whatever id is
        /// passed in.
        /// </summary>
        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(new SetStackConditionValue(SourceCardId, ConditionId, 0));
            return exes;
        }
        public override object Clone() {
            var c = new DiscardMarkCondition(SourceCardId, ConditionId, Target, StackCount);
            // The count is copied after construction because the base constructor always sets
            // StackCount to 0.
            c.StackCount = StackCount;
            return c;
        }
    }
}
