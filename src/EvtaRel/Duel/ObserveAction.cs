/*
 * Pairs a declared duel action and its timestamp with the executions it caused, forming one entry
 * of the observation record.
 */
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvtaRel.Duel
{
    public class ObserveAction
    {
        [JsonProperty]
        public IDuelAction Action;

        [JsonProperty]
        public DateTime DateTime;

        [JsonProperty]
        public List<IExecution> Executions;
        /// <summary>
        /// A null executions argument becomes an empty list, so executions can be appended later.
        /// </summary>
        public ObserveAction(DateTime dateTime, IDuelAction action, List<IExecution> executions = null) { this.DateTime = dateTime; this.Action = action; this.Executions = executions ?? new List<IExecution>(); }
    }
}
