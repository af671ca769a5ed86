/*
 * Cancels battle damage to the card that holds this condition. On a Battle-type attack,
 * ProcessAttacked zeroes the damage passed by reference and queues an activation trigger for this
 * condition. The removal hook returns the factory's removal executions for the holder.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class ArmadilloCondition : Condition
    {
        public ArmadilloCondition(int sourceCardId, int conditionId) : base(sourceCardId, conditionId) { }

        public override List<IExecution> ProcessAttacked(Duel duel, int id, int? attackerId, AttackedType attackedType, ref int damage)
        {
            var returnList = new List<IExecution>();
            // Other attack types return an empty list and leave the damage unchanged.
            if (attackedType != AttackedType.Battle) return returnList;
            // Because damage is passed by ref, the caller reads 0 from here on.
            damage = 0;
            returnList.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Activate));
            return returnList;
        }

        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id)
        {
            var returnList = new List<IExecution>();
            returnList.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            return returnList;
        }

        public override object Clone()
        {
            // Only the two ids are copied, since this condition keeps no other state.
            var conditionClone = new ArmadilloCondition(SourceCardId, ConditionId);
            return conditionClone;
        }
    }
}
