/*
 * Carries one serialized player number and declares no Execute override.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SpawnLeader : ExecutionBase
    {
        [JsonConstructor]
        public SpawnLeader(PlayerNo playerNo_)
        {
            this.playerNo = playerNo_;
        }

        [JsonProperty]
        public readonly PlayerNo playerNo;
    }
}
