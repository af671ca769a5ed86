/*
 * Outside PvP, adds an area-wide condition that deals leader damage when characters leave, scaled
 * by a factor. The action belongs to the Neutral player. Process builds the condition with a fresh
 * condition id and an empty slot list. It emits the condition's own add executions and then a
 * SetAreaCondition for it.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddLeaderDamageWhenCharacterLeaveScript : DuelActionBase
    {
        [JsonProperty] private readonly float factor;

        /// <summary>
        /// No player is taken, because the condition applies to the whole area and not to one side.
        /// </summary>
        public AddLeaderDamageWhenCharacterLeaveScript(float factor_)
            : base(PlayerNo.Neutral)
        {
            factor = factor_;
        }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return DuelTypeExtMethod.IsPvp(duel.DuelType) == false;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // GetNextConditionId gives each added condition its own id.
            var condition = new LeaderDamageWhenCharacterLeave(-1, duel.GetNextConditionId(), new System.Collections.Generic.List<SlotEnum>(), null, factor);
            // These come before SetAreaCondition, so the condition's setup runs before it is
            // registered on the area.
            executions.AddRange(condition.ProcessAddCondition(duel));
            executions.Add(new Execution.SetAreaCondition(condition));
            return executions;
        }
    }
}
