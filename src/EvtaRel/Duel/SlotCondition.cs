/*
 * Abstract base for conditions placed on a battlefield slot. It holds the condition's identity, an
 * optional duration and two turn counters. Each event hook defaults to returning a new empty list,
 * so subclasses override only the events they react to and callers can always AddRange the result.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
  public abstract class SlotCondition : System.ICloneable
  {
    public readonly ConditionType ConditionType;
    public readonly int ConditionId;

    public readonly int? Duration;
    public readonly int SourceId;
    /// <summary>
    /// Starts at 0; subclasses compare it with ProcessTurn so per-turn work runs once.
    /// </summary>
    public int ElapsedTurn { get; set; }
    /// <summary>
    /// Starts as null, so any comparison against it is false until a subclass stamps it.
    /// </summary>
    public int? ProcessTurn { get; set; }


    /// <summary>
    /// Newtonsoft uses this constructor when deserializing and matches its parameters to JSON
    /// properties by name; ConditionType defaults to Normal.
    /// </summary>
    [JsonConstructor]
    protected SlotCondition(int sourceId, int conditionId, int? duration,
                            ConditionType conditionType = ConditionType.Normal)
    {
      SourceId = sourceId;
      ConditionId = conditionId;
      Duration = duration;
      ProcessTurn = null;
      ElapsedTurn = 0;
      this.ConditionType = conditionType;
    }

    public virtual List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }

    public virtual List<IExecution> ProcessCharacterEnterSlot(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }

    public virtual List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }

    public virtual List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }

    public virtual List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }

    public virtual List<IExecution> ProcessSlotDamage(Duel duel, SlotEnum slotEnum)
    {
      return new List<IExecution>();
    }


    /// <summary>
    /// Subclasses that need their turn counters kept must copy them, because the constructor resets
    /// them.
    /// </summary>
    public abstract object Clone();
  }
}
