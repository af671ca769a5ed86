/*
 * A mark whose stack count is set back to zero in the end-turn begin phase. It also carries a
 * Target string and an optional maximum.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {

    public partial class KnockoutMarkCondiiton : StackCondition {

        public readonly string Target;
        public KnockoutMarkCondiiton(int sourceCardId, int conditionId, string target, int? stackMaxCount) : base(sourceCardId, conditionId, stackMaxCount) { Target = target; }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id) {
            var exes = new List<IExecution>();
            // The reset targets this condition through its own source and condition ids, and the
            // id argument is not used.
            exes.Add(new SetStackConditionValue(SourceCardId, ConditionId, 0));
            return exes;
        }

        public override object Clone() {
            var c = new KnockoutMarkCondiiton(SourceCardId, ConditionId, Target, StackCount);
            // The copy is needed because the StackCondition constructor always starts StackCount
            // at 0.
            c.StackCount = StackCount;
            return c;
        }
    }
}
