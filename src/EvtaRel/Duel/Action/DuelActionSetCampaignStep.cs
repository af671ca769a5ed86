/*
 * Sets the campaign step to a fixed number through one SetCampaignStep execution; the action is
 * refused in PvP duels, otherwise always valid, and step gets no range check.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetCampaignStep : DuelActionBase
    {
        [JsonProperty]
        public readonly int step;

        public DuelActionSetCampaignStep(PlayerNo playerNo, int step): base(playerNo)
        {
            this.step = step;
        }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetCampaignStep(step));
            return executions;
        }
    }
}
