/*
 * Raises a character's current attack by a fixed step when attached and again at each end-turn
 * begin phase. Once the raised attack would reach BaseAttack, it removes the character instead. It
 * passes 0 and false to AttackEnhanceCondition and keeps its own step in a private field, so the
 * inherited GetAttackEnhance and the inherited ProcessRemoveCondition work with 0.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// やられくり状態
    /// </summary>
    public class RageCondition : AttackEnhanceCondition
    {
        /// <summary>
        /// This field is separate from the base AttackEnhance property, which is 0 for this class.
        /// </summary>
        private readonly int attackEnhance;

        public RageCondition(int sourceCardId, int conditionId, int attackEnhance) : base(sourceCardId, conditionId, null, 0, false)
        {
            this.attackEnhance = attackEnhance;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            return ProcessRage(duel, id);
        }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
        {
            return ProcessRage(duel, id);
        }

        private List<IExecution> ProcessRage(Duel duel, int id)
        {
            Slot slot = duel.Battlefield.FindSlot(id);
            CardDesc cardDesc = duel.FindCardDesc(SourceCardId);
            Character chara = slot.GetCharacter();

            List<IExecution> executions = new List<IExecution>();

            // Example: with BaseAttack 5, current attack 3 and a step of 1, the result is 4, which
            // is below 5, so attack is set to 4 with an Add trigger. From 4 the next step gives 5,
            // so the character is removed instead.
            int afterAtk = chara.GetAttack() + attackEnhance;
            if (afterAtk >= chara.BaseAttack)
            {
                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                    ConditionStatus.Remove));
                // Passes the owner taken from the source card's CardDesc, not from the character,
                // along with AttackedType.None.
                executions.AddRange(DuelCalculator.CreateRemoveCharacterExecutions(duel, chara, cardDesc.Owner, AttackedType.None));
            }
            else
            {
                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                    ConditionStatus.Add));
                executions.Add(new SetCharacterAtk(id, afterAtk));
            }
            
            return executions;
        }

        public override object Clone()
        {
            var rageCondition = new RageCondition(SourceCardId, ConditionId, attackEnhance);
            rageCondition.ElapsedTurn = ElapsedTurn;

            return rageCondition;
        }
    }
}
