/*
 * Provides the base attack buff. Attaching adds a Condition trigger execution and attack
 * enhancement executions for GetAttackEnhance(), and removing adds a Remove trigger and the
 * negated amount. Subclasses either reuse these steps with a different amount by overriding
 * GetAttackEnhance, or replace the hooks and use this type only as a parent.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class AttackEnhanceCondition : Condition
    {
        /// <summary>
        /// This property is settable, and removal reads it again through GetAttackEnhance. Changing
        /// it while the condition is attached makes the amount taken off differ from the amount
        /// added.
        /// </summary>
        public int AttackEnhance { get; set; }
        public readonly bool ShowPresentation;

        /// <summary>
        /// showPresentation defaults to false here; this class stores it but does not read it
        /// itself.
        /// </summary>
        public AttackEnhanceCondition(int sourceCardId, int conditionId, int? duration, int attackEnhance, bool showPresentation = false) : base(sourceCardId, conditionId, duration)
        {
            AttackEnhance = attackEnhance;
            ShowPresentation = showPresentation;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();

            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));
            executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, id, GetAttackEnhance(), true));
            
            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));

            Character chara = duel.Battlefield.FindCharacter(id);

            // 除外されていない場合は効果を取り消す
            if (chara != null && chara.GetHp() > 0)
            {
                // The same virtual amount is used, negated, so a subclass that scales it is undone
                // by the same scaled value.
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, id, -GetAttackEnhance(), true));
            }
            return executions;
        }

        /// <summary>
        /// This is virtual so subclasses can derive the applied amount, and both hooks here call
        /// it.
        /// </summary>
        public virtual int GetAttackEnhance()
        {
            return AttackEnhance;
        }

        public override object Clone()
        {
            // ElapsedTurn is copied, so the clone keeps the turns already run.
            return new AttackEnhanceCondition(SourceCardId, ConditionId, Duration, AttackEnhance, ShowPresentation) { ElapsedTurn = ElapsedTurn };
        }
    }
}
