/*
 * Slot condition with no behaviour of its own: every hook keeps the base empty-list default, and
 * cloning copies identity, duration and both turn counters.
 */
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
  public class SlotShieldCondition : SlotCondition
  {
    public SlotShieldCondition(int sourceId, int conditionId, int? duration)
: base(sourceId, conditionId, duration)
    {
    }

    public override object Clone()
    {
      var clone = new SlotShieldCondition(SourceId, ConditionId, Duration);
      clone.ElapsedTurn = ElapsedTurn;
      clone.ProcessTurn = ProcessTurn;
      return clone;
    }
  }
}
