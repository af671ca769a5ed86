/*
 * Sets a player's maximum resource count to the serialized value by handing it to that player's
 * SetMaxResourceCount.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetPlayerMaxResourceCount : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;
        [JsonProperty] public readonly int ResourceMaxCount;
        public SetPlayerMaxResourceCount(PlayerNo playerNo, int resourceMaxCount) { this.PlayerNo = playerNo; this.ResourceMaxCount = resourceMaxCount; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(this.PlayerNo);
            player.SetMaxResourceCount(ResourceMaxCount);
        }
    }
}
