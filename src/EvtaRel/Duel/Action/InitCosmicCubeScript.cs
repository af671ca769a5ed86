/*
 * Drops cosmic cubes for playerNo outside PvP by handing count to
 * DuelCalculator.CreateDropCosmicCubeExecutions and returning those executions unchanged.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Data;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class InitCosmicCubeScript : DuelActionBase
    {
        /// <summary>
        /// Number of cubes passed to DuelCalculator; the constructor defaults it to 2, and JSON
        /// restores it when the action is deserialized.
        /// </summary>
        [JsonProperty]
        readonly int count;

        public InitCosmicCubeScript(PlayerNo playerNo, int count = 2) : base(playerNo)
        {
            this.count = count;
        }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();

            executions.AddRange(DuelCalculator.CreateDropCosmicCubeExecutions(duel, playerNo, count, true));

            return executions;
        }
    }
}
