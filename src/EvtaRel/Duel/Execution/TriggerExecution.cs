/*
 * Groups the executions produced by one triggered card effect with details of that trigger: the
 * source card, trigger and action types, targets, a map from ids to slots, the acting player and
 * whether a battle log applies. Execute runs the nested executions against the duel.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class TriggerExecution : ExecutionBase
    {
        [JsonProperty] public readonly int SourceCardId;
        [JsonProperty] public readonly string SourceCardName;
        [JsonProperty] public readonly TriggerType TriggerType;
        [JsonProperty] public readonly ActionType ActionType;
        [JsonProperty] public readonly List<TargetInfo> Targets;
        [JsonProperty] public readonly Dictionary<int, SlotEnum> LastPosition;
        [JsonProperty] public readonly PlayerNo PlayerNo;
        [JsonProperty] public readonly bool HasBattleLog;
        
        [JsonProperty] public List<IExecution> Executions;

        [JsonConstructor]
        public TriggerExecution(
            int sourceCardId,
            string sourceCardName,
            TriggerType triggerType,
            ActionType actionType,
            List<TargetInfo> targets,
            Dictionary<int, SlotEnum> lastPosition,
            List<IExecution> executions,
            PlayerNo playerNo,
            bool hasBattleLog = true
        )
        {
            this.SourceCardId = sourceCardId;
            this.SourceCardName = sourceCardName;
            this.TriggerType = triggerType;
            this.ActionType = actionType;
            this.Targets = targets;
            this.LastPosition = lastPosition;
            this.Executions = executions;
            this.PlayerNo = playerNo;
            this.HasBattleLog = hasBattleLog;
        }
        
        public override void Execute(Duel duel)
        {
            // Nested executions run in list order, each seeing the state left by those before it,
            // so reordering the list can change the outcome; a nested TriggerExecution runs its
            // own list in turn. A null Executions list throws here.
            foreach (var execute in this.Executions)
                execute.Execute(duel);
        }
    }
}
