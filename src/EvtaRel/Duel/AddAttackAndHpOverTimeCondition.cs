/*
 * Grows a character at each end-turn begin phase that falls on its owner's turn. The growth is
 * HpEnhance and the attack enhancement, each multiplied by the number of character slots minus
 * one. Each growth step yields the same trigger, enhancement and presentation executions as
 * AddAttackAndHpCondition. Attaching and removing are inherited from AttackEnhanceCondition, which
 * add and then subtract GetAttackEnhance() once.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class AddAttackAndHpOverTimeCondition : AttackEnhanceCondition
    {
        [JsonProperty]
        public readonly int HpEnhance;

        [JsonConstructor]
        public AddAttackAndHpOverTimeCondition(int sourceId, int conditionId, int attackEnhance, int hpEnhance,
            bool showPresentation = true) : base(sourceId, conditionId, null, attackEnhance, showPresentation)
        {
            HpEnhance = hpEnhance;
        }

        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            
            // Runs only when the side whose turn it is owns the target character.
            if (duel.TurnSide == duel.Battlefield.FindCharacter(id).Owner)
            {
                // Example: 4 character slots give a count of 3, so with HpEnhance 2 and an attack
                // enhancement of 1 the character gains 6 HP and 3 attack. With one slot the count
                // is 0 and nothing is returned, not even a trigger.
                int recruitCharactersCount = duel.Battlefield.GetCharacterSlots().Count - 1;
            
                if (recruitCharactersCount > 0)
                {
                    int overTimeHp = HpEnhance * recruitCharactersCount;
                    int overTimeAtk = GetAttackEnhance() * recruitCharactersCount;
                    
                    executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id, 
                        ConditionStatus.Add));
                    executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, id, overTimeHp, false));
                    executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, id, overTimeAtk, false));
                    if (ShowPresentation)
                    {
                        // The presentation shows the multiplied amounts of this step, not the
                        // per-slot values.
                        executions.Add(new EnhanceAttackAndHpExecution(id, overTimeAtk, overTimeHp));
                    }
                }
            }

            return executions;
        }

        public override object Clone()
        {
            var attackEnhanceCondition = new AddAttackAndHpOverTimeCondition(SourceCardId, ConditionId, AttackEnhance, HpEnhance, true);
            
            return attackEnhanceCondition;
        }
    }
}
