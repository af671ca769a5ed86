/*
 * A stack condition with no maximum whose counter starts at zero. Clone carries the current
 * StackCount across, because the constructor resets it.
 */
using EvtaRel.Duel.Execution;
namespace EvtaRel.Duel {
    public class DamageSaveCondition : StackCondition {

        public DamageSaveCondition(int sourceCardId, int conditionId)
            : base(sourceCardId, conditionId, null) {
            StackCount = 0;
        }

        public override object Clone() {
            var c = new DamageSaveCondition(SourceCardId, ConditionId);
            c.StackCount = StackCount;
            return c;

        }
          
    }
}
