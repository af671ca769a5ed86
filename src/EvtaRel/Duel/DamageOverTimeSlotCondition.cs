/*
 * Marks a battlefield slot with a floor effect and damages any character standing on it at most
 * once per elapsed turn. Adding the condition shows a trigger, paints the floor and stamps
 * ProcessTurn with the current ElapsedTurn. The end-turn begin phase compares the two counters to
 * decide whether to tick. Removal restores the Normal floor only when no other damage-over-time
 * condition remains on the slot. Every step is returned as an execution list for the caller to
 * run, not applied here.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
  public class DamageOverTimeSlotCondition : SlotCondition
  {
    /// <summary>
    /// Amount passed to the damage calculator on each tick.
    /// </summary>
    public readonly int Damage;
    /// <summary>
    /// Floor effect shown on the slot while this condition is active; removal sets it back to
    /// Normal.
    /// </summary>
    public readonly SlotFloorEffect SlotFloorEffect;

    public DamageOverTimeSlotCondition(int sourceId, int conditionId, int? duration, int damage,
                                       SlotFloorEffect slotFloorEffect)
: base(sourceId, conditionId, duration)
    {
      Damage = damage;
      this.SlotFloorEffect = slotFloorEffect;
    }

    public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
    {
      List<IExecution> executions = new List<IExecution>();
      executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId,
                                                                      slotEnum,
                                                                      ConditionStatus.Add));

      executions.Add(new SetSlotEffectScript(new List<SlotEnum> { slotEnum }, this.SlotFloorEffect));
      // Stamping the current elapsed turn means no damage is dealt until ElapsedTurn moves past
      // this value.
      executions.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, this.ElapsedTurn));
      return executions;
    }

    public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
    {
      List<IExecution> executions = new List<IExecution>();

      // ProcessTurn is nullable, so a null value makes this comparison false and nothing ticks.
      // Example: ProcessTurn 2 and ElapsedTurn 3 deals damage and stamps 3, so a second call in
      // the same turn sees 3 < 3 and does nothing.
      if(this.ProcessTurn < this.ElapsedTurn)
      {
        // The stamp is queued even when the slot is empty, so a turn with no character still
        // counts as processed.
        executions.Add(new SetSlotConditionProcessTurn(slotEnum, ConditionId, this.ElapsedTurn));
        Slot slot = duel.Battlefield.GetSlot(slotEnum);
        if(slot.GetCharacter() != null)
        {
          Character character = slot.GetCharacter();
          int cardId = character.CardId;

          executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId,
                                                                          character.CardId,
                                                                          ConditionStatus.Add));
          executions.Add(new PlayCharacterHitEffect(new List<TargetInfo>
                                                    {
                                                      new TargetInfo(character.Controller, slotEnum, cardId,
                                                                     character.Name)
                                                    }));
          // Damage executions are built by DuelCalculator from the duel state at the moment this
          // list is created, tagged as slot damage.
          executions.AddRange(DuelCalculator.CreateDamageExecutions(duel, SourceId, cardId, Damage, true,
                                                                    AttackedType.SlotDamage, true));
        }
      }
      return executions;
    }

    public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
    {
      List<IExecution> executions = new List<IExecution>();
      Slot slot = duel.Battlefield.GetSlot(slotEnum);
      bool hasSlotFloorEffect = false;
      // Looks for another damage-over-time condition on the same slot; the ConditionId check keeps
      // this instance from counting itself.
      slot.ForeachSlotCondition(slotCondition =>
                                {
                                  if(slotCondition is DamageOverTimeSlotCondition &&
                                     slotCondition.ConditionId != this.ConditionId)
                                  {
                                    hasSlotFloorEffect = true;
                                  }
                                });

      // If another one is still present, its floor effect stays in place and no removal trigger is
      // shown.
      if(!hasSlotFloorEffect)
      {
        executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId,
                                                                        slotEnum,
                                                                        ConditionStatus.Remove));
        executions.Add(new SetSlotEffectScript(new List<SlotEnum> { slotEnum }, SlotFloorEffect.Normal));
      }

      return executions;
    }

    public override object Clone()
    {
      // Turn counters are copied after construction because the constructor resets them.
      DamageOverTimeSlotCondition condition = new DamageOverTimeSlotCondition(SourceId, ConditionId, Duration,
                                                                              Damage, this.SlotFloorEffect);
      condition.ProcessTurn = ProcessTurn;
      condition.ElapsedTurn = ElapsedTurn;
      return condition;
    }
  }
}
