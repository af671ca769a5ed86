/*
 * Starts the turn timer by copying the server-supplied end time into the duel's MainPhaseEndTime;
 * the turn length travels alongside it in the serialized execution.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class StartTurnTimer : ExecutionBase
    {
        [JsonProperty] public readonly DateTime ServerTurnTimerEndTime;
        [JsonProperty] public readonly float TurnTime;
        public StartTurnTimer(DateTime serverTurnTimerEndTime, float turnTime) { this.ServerTurnTimerEndTime = serverTurnTimerEndTime; this.TurnTime = turnTime; }

        public override void Execute(Duel duel)
        {
            duel.MainPhaseEndTime = this.ServerTurnTimerEndTime;
        }
    }
}
