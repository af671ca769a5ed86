/*
 * A stack condition whose count is reset to zero when the end-turn begin phase is processed. The
 * reset is returned as a SetStackConditionValue execution rather than applied to StackCount here.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class MoveMarkCondition : StackCondition
    {
        [JsonConstructor]
        public MoveMarkCondition(int sourceCardId, int conditionId, int? stackMaxCount = 0) : base(sourceCardId, conditionId, stackMaxCount)
        {
        }
    
        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
        {
            var returnList = new List<IExecution>();
            returnList.Add(new SetStackConditionValue(SourceCardId, ConditionId,0));
            return returnList;
        }

        public override object Clone()
        {
            var conditionClone = new MoveMarkCondition(SourceCardId, ConditionId,StackMaxCount);
            // StackCount is not a constructor parameter, so it is copied after construction to
            // keep the current count.
            conditionClone.StackCount = StackCount;
            return conditionClone;
        }
    }
}
