/*
 * Condition with no behaviour beyond the base class. Clone copies its two ids.
 */
using EvtaRel.Duel.Execution;
namespace EvtaRel.Duel {
    public class SplitCondition : Condition {
        public SplitCondition(int sourceId, int conditionId) : base(sourceId, conditionId) { }

        public override object Clone() {
            return new SplitCondition(SourceCardId, ConditionId);
        }
    }
}
