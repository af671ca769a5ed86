/*
 * Keeps a character from being reduced below 1 HP while it is not charged. When it is added or
 * removed, it queues Add or Remove triggers. ProcessAttacked may lower the damage through its ref
 * parameter, and the caller must apply the adjusted value. On a removal trigger, the condition
 * queues both a Remove trigger and its own removal.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;

namespace EvtaRel.Duel {

    public class ImmortalWhileNotChargedCondition : Condition {

        public ImmortalWhileNotChargedCondition(int sourceCardId, int conditionId):base(sourceCardId, conditionId) {

        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Add));
            return exes;
        }

        public override List<IExecution> ProcessAttacked(Duel duel, int id, int? attackerId, AttackedType attackedType, ref int damage) {
            var exes = new List<IExecution>();
            var chara = duel.Battlefield.FindCharacter(id);

            // A charged character gets no protection, and the damage passes through unchanged.
            if (chara.IsCharged()) {
                return exes;
            }

            // Example: with HP 5 and damage 8, rest is -3, so damage becomes 4 and the character
            // is left at 1 HP. Damage of exactly 5 is also capped to 4, because rest 0 counts as
            // lethal.
            var rest = chara.GetHp() - damage;
            if (rest <= 0) {
                damage = chara.GetHp() - 1;
                // Battle log entry index 0 for the character's name is shown before the Activate
                // trigger.
                exes.Add(new ShowTriggerBattleLogByIndex(chara.Name, 0));
                exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Activate));
            }

            return exes;
        }


        /// <summary>
        /// The Remove trigger is queued before the removal executions, so it comes first in the
        /// returned list.
        /// </summary>
        public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel, int id) {
            var exes = new List<IExecution>();
            exes.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));
            exes.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            return exes;
        }

        public override object Clone() {
            return new ImmortalWhileNotChargedCondition(SourceCardId, ConditionId);
        }

        
    }

}
