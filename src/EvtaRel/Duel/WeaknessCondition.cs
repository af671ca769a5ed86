/*
 * When attached, lowers a character's attack by a percentage of its BaseAttack for each
 * RecruitCount step beyond the first. The reduction never exceeds BaseAttack minus minAttack. It
 * sets attack directly with SetCharacterAtk and passes 0 as the enhancement to
 * AttackEnhanceCondition, so the inherited removal works with 0.
 */
using System.Collections.Generic;
using System;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// 弱点付与バフ
    /// </summary>
    public partial class WeaknessCondition : AttackEnhanceCondition
    {
        public WeaknessCondition(int sourceCardId, int conditionId, int attackReduceRate, int minAttack) : base(sourceCardId, conditionId, null, 0) { this.attackReduceRate = attackReduceRate; this.minAttack = minAttack; }
        private readonly int attackReduceRate;
        private readonly int minAttack;

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            Slot slot = duel.Battlefield.FindSlot(id);
            var chara = slot.GetCharacter();

            List<IExecution> executions = new List<IExecution>();

            // 召還後1回目は数えない
            int additionalCount = duel.FindCardDesc(id).RecruitCount - 1;
            if (additionalCount > 0)
            {
                int totalRate = additionalCount * attackReduceRate;
                // Integer division rounds down. Example: RecruitCount 3, rate 20, BaseAttack 10
                // and minAttack 4 give 2 × 20 = 40%, a reduction of 4. At RecruitCount 5 the 80%
                // reduction of 8 is capped to 10 − 4 = 6.
                int attackReduceValue = chara.BaseAttack * totalRate / 100;
                // 最低攻撃力を下回っていた場合、攻撃力のマイナス量を制限する
                int currentAtk = chara.BaseAttack <= minAttack ? 0 : chara.BaseAttack - minAttack;
                attackReduceValue = Math.Min(attackReduceValue, currentAtk);
                
                // The cap is measured from BaseAttack, but the reduction is subtracted from the
                // current attack.
                int afterAttack = chara.GetAttack() - attackReduceValue;

                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                    ConditionStatus.Add));
                executions.Add(new SetCharacterAtk(id, afterAttack));
            }

            return executions;
        }

        public override object Clone()
        {
            WeaknessCondition weaknessCondition = new WeaknessCondition(SourceCardId, ConditionId, attackReduceRate, minAttack);
            weaknessCondition.ElapsedTurn = ElapsedTurn;

            return weaknessCondition;
        }
    }
}
