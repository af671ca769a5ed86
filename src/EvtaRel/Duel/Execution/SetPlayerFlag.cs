/*
 * Sets one player flag to an integer value through SetFlag, so a flag can carry a number, as
 * SetPlayerRecentUsedCardCost does with a resource count.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetPlayerFlag : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo PlayerNo;
        [JsonProperty]
        private readonly PlayerFlag Flag;
        [JsonProperty]
        private readonly int Value;
        /// <summary>
        /// value defaults to 0 when a caller passes only the flag.
        /// </summary>
        public SetPlayerFlag(PlayerNo playerNo, PlayerFlag flag, int value = 0) { this.PlayerNo = playerNo; this.Flag = flag; this.Value = value; }

        /// <summary>
        /// プレイヤーに設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            player.SetFlag(Flag, Value);
        }
    }
}
