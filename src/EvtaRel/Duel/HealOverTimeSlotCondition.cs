/*
 * Heals the living character in a slot at most once for each elapsed turn, during the end-turn
 * begin phase. Adding the condition records the current ElapsedTurn as ProcessTurn. Each phase
 * call acts only after ElapsedTurn has moved past that value, and then records the new turn, so
 * repeated calls in the same turn do nothing. The duration goes to the base condition.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class HealOverTimeSlotCondition : SlotCondition
    {
        public readonly int Heal;

        [MethodImpl(MethodImplOptions.NoInlining)] public HealOverTimeSlotCondition(int sourceId, int conditionId, int? duration, int heal)
            : base(sourceId, conditionId, duration, ConditionType.Normal)
        {
            this.Heal = heal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            // Marking the current turn as processed delays the first heal. For example, if the
            // condition is added at ElapsedTurn 0, the check 0 < 0 fails until ElapsedTurn reaches
            // 1.
            executions.Add(new SetSlotConditionProcessTurn(slotEnum, this.ConditionId, this.ElapsedTurn));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            // While ProcessTurn has no value, no heal happens at all.
            if (this.ProcessTurn.HasValue && this.ProcessTurn.Value < this.ElapsedTurn)
            {
                // The turn is marked as processed even when the slot is empty or its occupant is
                // dead, so that turn's heal is used up.
                executions.Add(new SetSlotConditionProcessTurn(slotEnum, this.ConditionId, this.ElapsedTurn));
                var slot = duel.Battlefield.GetSlot(slotEnum);
                var character = slot.GetCharacter();
                // An empty slot gets no heal. An occupant whose HP is above zero is healed.
                if (character != null && character.GetHp() > 0)
                {
                    int cardId = slot.GetCharacter().CardId;
                    // This trigger is keyed by the occupant's card id, unlike the slot-keyed
                    // trigger in ProcessAddCondition.
                    executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, cardId, ConditionStatus.Add));
                    executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, cardId, this.Heal, true));
                }
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // The base constructor resets ProcessTurn and ElapsedTurn, so both are copied to keep
            // the heal timing and the expiry.
            HealOverTimeSlotCondition clone = new HealOverTimeSlotCondition(this.SourceId, this.ConditionId, this.Duration, this.Heal);
            clone.ProcessTurn = this.ProcessTurn;
            clone.ElapsedTurn = this.ElapsedTurn;
            return clone;
        }
    }
}
