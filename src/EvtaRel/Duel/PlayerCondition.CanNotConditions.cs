/*
 * Player conditions that block an action, either through a player flag or through one card's
 * availability. The event-card and discard blocks set a flag on add and clear it only when a
 * single condition of the same kind is left on the player, so stacked copies keep the flag until
 * the last one goes. The target-card block marks one card unavailable with a UI notice. It lifts
 * itself in the end-turn begin phase of its source card owner's turn by queueing its removal
 * effects and then its removal from the player.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using UnityEngine;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
  // カードを使用できない状態
  // ドローイベントを発生できなくするとか
  public class CanNotUseEventCardCondition : PlayerCondition
  {
    public CanNotUseEventCardCondition(int sourceId, int conditionId, int? duration)
: base(sourceId, conditionId, duration)
    {
    }

    public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();
      executions.Add(new SetPlayerFlag(player.PlayerNo, PlayerFlag.CanNotUseEventCard, -1));
      return executions;
    }

    public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();
      List<PlayerCondition> conditions = player.GetConditions();
      // The count includes the condition being removed, so it must still be on the player here;
      // with two copies held the count is 2 and the flag stays set.
      List<PlayerCondition> list = conditions.FindAll(condition => condition is CanNotUseEventCardCondition);
      if (list.Count == 1)
      {
        executions.Add(new UnsetPlayerFlag(player.PlayerNo, PlayerFlag.CanNotUseEventCard, -1));
      }
      return executions;
    }

    public override object Clone()
    {
      return new CanNotUseEventCardCondition(SourceId, ConditionId, Duration);
    }
  }

  // 破棄できない
  public class CantNotDiscardCondition : PlayerCondition
  {
    public CantNotDiscardCondition(int sourceId, int conditionId, int? duration)
: base(sourceId, conditionId, duration)
    {
    }

    // 破棄できない状態に
    public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();
      // Nothing here counts existing copies, so a second copy queues the flag again.
      executions.Add(new SetPlayerFlag(player.PlayerNo, PlayerFlag.CantNotDiscard, -1));
      return executions;
    }

    public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();
      List<PlayerCondition> conditions = player.GetConditions();
      // As with the event-card block, only the last remaining copy clears the flag.
      List<PlayerCondition> list = conditions.FindAll(condition => condition is CantNotDiscardCondition);
      if (list.Count == 1)
      {
        executions.Add(new UnsetPlayerFlag(player.PlayerNo, PlayerFlag.CantNotDiscard, -1));
      }
      return executions;
    }

    public override object Clone()
    {
      return new CantNotDiscardCondition(SourceId, ConditionId, Duration);
    }
  }

  // 対象のカードを使えない状態
  // 例：ターンエンドまで No.Xの攻撃力をn倍にできなくなる
  public class CanNotUseTargetCardCondition : PlayerCondition
  {
    /// <summary>
    /// Marked for JSON so this private field is written out with the condition.
    /// </summary>
    [JsonProperty] private readonly int targetCardId;

    /// <summary>
    /// There is no duration parameter: the base gets null, and the condition ends only through the
    /// end-turn check below.
    /// </summary>
    public CanNotUseTargetCardCondition(int sourceId, int conditionId, int targetCardId)
: base(sourceId, conditionId, null)
    {
      this.targetCardId = targetCardId;
    }

    // NOTE 対象を召喚コストなどで使えない旨の表示はここで処理する
    public override List<IExecution> ProcessAddCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();

      CardDesc desc = duel.FindCardDesc(this.SourceId);

      // The same UI execution instance is handed to SetCardAvailableStatus, so the two queued
      // steps stay paired; true here marks the blocking notice.
      HandCardCardAvailableUIExecution uiExecution = new HandCardCardAvailableUIExecution(this.SourceId, desc.Name,
                                                                                          this.targetCardId, true);
      executions.Add(uiExecution);
      executions.Add(new SetCardAvailableStatus(this.targetCardId, false, uiExecution));

      return executions;
    }

    public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();

      CardDesc desc = duel.FindCardDesc(this.SourceId);
      // On turns where TurnSide is not the source card's owner, nothing is queued and the block
      // stays.
      if (duel.TurnSide == desc.Owner)
      {
        // The removal effects are queued before the condition itself is taken off the player.
        executions.AddRange(ProcessRemoveCondition(duel, player));
        executions.Add(new RemovePlayerCondition(player.PlayerNo, ConditionId));
      }

      return executions;
    }

    public override List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
    {
      List<IExecution> executions = new List<IExecution>();

      CardDesc desc = duel.FindCardDesc(this.SourceId);

      // Mirror of the add path: false for the notice and true for availability.
      HandCardCardAvailableUIExecution uiExecution = new HandCardCardAvailableUIExecution(this.SourceId, desc.Name,
                                                                                          this.targetCardId, false);
      executions.Add(uiExecution);
      executions.Add(new SetCardAvailableStatus(this.targetCardId, true, uiExecution));

      return executions;
    }

    public override object Clone()
    {
      return new CanNotUseTargetCardCondition(this.SourceId, this.ConditionId, this.targetCardId);
    }
  }
}
