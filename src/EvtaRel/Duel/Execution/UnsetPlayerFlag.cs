/*
 * Clears one flag on one player of the duel and passes along an integer value, which defaults to
 * zero; all three fields are serialized with Json.NET.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    internal class UnsetPlayerFlag : ExecutionBase
    {
        [JsonProperty] private readonly PlayerNo playerNo;
        [JsonProperty] private readonly PlayerFlag flag;
        [JsonProperty] private readonly int Value;
        public UnsetPlayerFlag(PlayerNo playerNo, PlayerFlag flag, int value = 0) { this.playerNo = playerNo; this.flag = flag; this.Value = value; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            player.UnsetFlag(flag, Value);
        }
    }
}
