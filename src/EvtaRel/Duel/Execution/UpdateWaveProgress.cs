/*
 * Carries three progress strings, for turns, clears and failures, as serialized public fields set
 * once by the constructor. It declares no Execute override.
 */
namespace EvtaRel.Duel.Execution
{
    class UpdateWaveProgress : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        public readonly string TurnProgress;

        [Newtonsoft.Json.JsonProperty]
        public readonly string ClearProgress;

        [Newtonsoft.Json.JsonProperty]
        public readonly string FailedProgress;

        public UpdateWaveProgress(string turnProgress, string clearProgress, string failedProgress) { this.TurnProgress = turnProgress; this.ClearProgress = clearProgress; this.FailedProgress = failedProgress; }
    }
}
