/*
 * One-shot slot item that fires when a character enters the slot. The box type chosen at
 * construction selects a closure. Heal raises the character's HP by enhanceValue. Attack attaches
 * a new AttackEnhanceCondition with that value under a freshly allocated condition id. Either way,
 * the box queues its own removal from the slot after the effect, while an empty slot yields no
 * executions and leaves the box in place.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
  public class SupplyBox : SlotCondition
  {
    public enum BoxType
    {
      Heal,
      Attack
    }

    [JsonProperty] private readonly int enhanceValue;
    [JsonProperty] private readonly BoxType type;


    /// <summary>
    /// Excluded from JSON; only the constructor sets it, from type, and the closures capture this
    /// instance.
    /// </summary>
    [JsonIgnore] private readonly System.Func<Duel, SlotEnum, Character, List<IExecution>> boxFunc;

    public SupplyBox(int sourceId, int conditionId, BoxType type, int enhanceValue)
: base(sourceId, conditionId, null)
    {
      this.type = type;
      this.enhanceValue = enhanceValue;

      if(this.type == BoxType.Heal)
      {
        boxFunc = (duel, slotEnum, character) =>
                  {
                    List<IExecution> executions = new List<IExecution>();
                    executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceId, ConditionId,
                                                                                    character.CardId,
                                                                                    ConditionStatus.Activate));

                    // The HP change goes through DuelCalculator, which builds the executions for
                    // this character id.
                    executions.AddRange(DuelCalculator.CreateHpEnhanceExecutions(duel, character.CardId,
                                                                                 this.enhanceValue, true));

                    // Removal is queued last, so the box is consumed only after its effect.
                    executions.Add(new RemoveSlotCondition(slotEnum, this.ConditionId));
                    return executions;
                  };
      }
      else if(this.type == BoxType.Attack)
      {
        boxFunc = (duel, slotEnum, character) =>
                  {
                    List<IExecution> executions = new List<IExecution>();
                    executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, sourceId,
                                                                                    conditionId,
                                                                                    character.CardId,
                                                                                    ConditionStatus.Activate));

                    // The new id is taken now, and RegisterConditionId is queued before the
                    // condition that uses it is attached.
                    int newConditionId = duel.GetNextConditionId();
                    executions.Add(new RegisterConditionId(newConditionId));

                    // Null duration is passed to the attack boost itself, not to the box.
                    AttackEnhanceCondition condition = new AttackEnhanceCondition(SourceId, newConditionId, null,
                                                                                  this.enhanceValue);
                    executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, character.CardId,
                                                                                     condition));

                    executions.Add(new RemoveSlotCondition(slotEnum, this.ConditionId));
                    return executions;
                  };
      }
    }

    public override List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
    {
      Slot slot = duel.Battlefield.GetSlot(slotEnum);
      Character character = slot.GetCharacter();
      // If the character is gone when the hook runs, the box stays on the slot for a later entry.
      if(character != null)
      {
        return this.boxFunc(duel, slotEnum, character);
      }

      else
        return new List<IExecution>();
    }

    public override object Clone()
    {
      // Building the clone through the constructor gives it its own closure, bound to the clone.
      SupplyBox supplyBox = new SupplyBox(SourceId, ConditionId, this.type, this.enhanceValue);

      return supplyBox;
    }
  }
}
