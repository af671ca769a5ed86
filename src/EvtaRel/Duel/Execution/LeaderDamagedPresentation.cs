/*
 * Carries the player whose leader took damage and the name of the presentation to play, as a
 * serialized execution with no Execute override of its own.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class LeaderDamagedPresentation : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo TargetPlayerNo;
        [JsonProperty]
        public readonly string PresentationName;
        public LeaderDamagedPresentation(PlayerNo targetPlayerNo, string presentationName) { this.TargetPlayerNo = targetPlayerNo; this.PresentationName = presentationName; }
    }
}
