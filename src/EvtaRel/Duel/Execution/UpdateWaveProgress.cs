namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Carries progress texts only; no Execute override is shown.
    /// </summary>
    class UpdateWaveProgress : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        public readonly string TurnProgress;

        [Newtonsoft.Json.JsonProperty]
        public readonly string ClearProgress;

        [Newtonsoft.Json.JsonProperty]
        public readonly string FailedProgress;
    }
}
