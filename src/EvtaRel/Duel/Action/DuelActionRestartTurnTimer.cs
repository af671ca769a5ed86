/*
 * During the main phase, restarts the turn timer with the time left until the main phase end plus
 * three extra seconds. Process reads the end time from the duel and emits one RestartTurnTimer
 * execution.
 */
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionRestartTurnTimer : DuelActionBase
    {
        public DuelActionRestartTurnTimer(PlayerNo playerNo)
            : base(playerNo)
        {
        }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (duel.Phase != Phase.MainPhase)
                return false;

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // Main phase end time minus now is the time still remaining. It is negative if the end
            // time has already passed.
            System.TimeSpan elapsedTime = duel.MainPhaseEndTime - System.DateTime.UtcNow;
            // Example: 12.5 seconds left gives 15.5. The extra 3 seconds are added even when the
            // remainder is negative.
            executions.Add(new Execution.RestartTurnTimer(playerNo, (float)elapsedTime.TotalSeconds + 3f));
            return executions;
        }
    }
}
