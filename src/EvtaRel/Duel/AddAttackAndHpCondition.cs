/*
 * Gives one character a permanent buff that raises both attack and HP while it is attached and
 * takes both off again when it is removed. It passes a null duration to AttackEnhanceCondition and
 * keeps HpEnhance itself. Adding yields a Condition trigger execution, then the HP and attack
 * enhancement executions, then one combined presentation execution when ShowPresentation is set.
 * Removing yields a Remove trigger and the negated enhancements.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class AddAttackAndHpCondition : AttackEnhanceCondition
    {
        [JsonProperty]
        public readonly int HpEnhance;

        /// <summary>
        /// showPresentation defaults to true here, unlike the false default of the
        /// AttackEnhanceCondition constructor, so callers that omit it get the presentation.
        /// </summary>
        [JsonConstructor]
        public AddAttackAndHpCondition(int sourceId, int conditionId, int attackEnhance, int hpEnhance,
            bool showPresentation = true) : base(sourceId, conditionId, null, attackEnhance, showPresentation)
        {
            HpEnhance = hpEnhance;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));
            // HP is raised before attack. Both calls pass false as the last argument, where
            // AttackEnhanceCondition passes true.
            executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, id, HpEnhance, false));
            executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, id, GetAttackEnhance(), false));
            if (ShowPresentation)
            {
                executions.Add(new EnhanceAttackAndHpExecution(id, AttackEnhance, HpEnhance));
            }

            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, ConditionStatus.Remove));
            
            Character chara = duel.Battlefield.FindCharacter(id);
            // The enhancements are undone only for a character that is still found and has HP
            // above 0; otherwise only the Remove trigger is returned.
            if(chara != null && chara.GetHp() > 0)
            {
                executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, id, -HpEnhance, false));
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, id, -GetAttackEnhance(), false));
            }

            return executions;
        }

        public override object Clone()
        {
            // The copy is built through the constructor, so ElapsedTurn starts again at 0 and
            // showPresentation is true.
            var attackEnhanceCondition = new AddAttackAndHpCondition(SourceCardId, ConditionId, AttackEnhance, HpEnhance, true);
            
            return attackEnhanceCondition;
        }
    }
}
