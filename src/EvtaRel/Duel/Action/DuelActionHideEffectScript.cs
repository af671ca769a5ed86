/*
 * Queues one HideEffectScript execution for the stored effect name, and the action is accepted
 * only when the duel is not PvP.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;

namespace EvtaRel.Duel.Action
{
    public class DuelActionHideEffectScript : DuelActionBase
    {
        /// <summary>
        /// Serialized so the effect name survives when the action is written to JSON; it reaches
        /// HideEffectScript without any check here.
        /// </summary>
        [JsonProperty]
        readonly string effectName;

        public DuelActionHideEffectScript(PlayerNo playerNo, string effectName) : base(playerNo)
        {
            this.effectName = effectName;
        }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            executions.Add(new HideEffectScript(effectName));

            return executions;
        }
    }
}
