/*
 * Forwards a funnel report string to one ReportFunnel execution; Validate always returns true, so
 * every duel type accepts it, PvP included.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class ReportFunnelScript : DuelActionBase
    {
        [JsonProperty]
        private readonly string funnelInfo;

        public ReportFunnelScript(PlayerNo playerNo, string funnelInfo): base(playerNo)
        {
            this.funnelInfo = funnelInfo;
        }

        public override bool Validate(Duel duel)
        {
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new ReportFunnel(funnelInfo));
            return executions;
        }
    }
}
