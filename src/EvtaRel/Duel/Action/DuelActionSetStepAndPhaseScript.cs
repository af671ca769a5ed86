/*
 * Script-only action that, outside PvP duels, moves the duel to a scripted turn side, phase and
 * step by emitting three executions for the acting player.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetStepAndPhaseScript : DuelActionBase
    {
        [JsonProperty]
        private readonly int step;
        
        [JsonProperty]
        private readonly Phase phase;
        public DuelActionSetStepAndPhaseScript(PlayerNo playerNo, int step, Phase phase) : base(playerNo) { this.step = step; this.phase = phase; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The list holds the turn side first, then the phase, then the step, all for the same
            // player; reordering these adds changes the sequence the caller receives.
            var executionList = new List<IExecution>();
            executionList.Add(new EvtaRel.Duel.Execution.SetTurnSide(playerNo));
            executionList.Add(new EvtaRel.Duel.Execution.SetPhase(playerNo, phase));
            executionList.Add(new EvtaRel.Duel.Execution.SetStepAndPhase(playerNo, step));
            return executionList;
        }
    }
}
