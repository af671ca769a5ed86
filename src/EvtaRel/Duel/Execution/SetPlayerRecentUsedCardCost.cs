/*
 * Records how many resources a player's most recent card used by writing resourceCount into the
 * player's RecentUsedCardCost flag. It works like SetPlayerFlag fixed to that flag, so a card that
 * consumed 3 resources leaves the flag at 3.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// プレイヤーの直近で使われたカードのコスト設定
    /// </summary>
    class SetPlayerRecentUsedCardCost : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly int resourceCount;
        public SetPlayerRecentUsedCardCost(PlayerNo playerNo, int resourceCount) { this.playerNo = playerNo; this.resourceCount = resourceCount; }

        /// <summary>
        /// プレイヤーに使い済みカードコストとして
        /// 使用したリソースの数を設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(playerNo);
            player.SetFlag(PlayerFlag.RecentUsedCardCost, resourceCount);
        }
    }
}
