/*
 * Stores the action type of a player's most recently used card. It assigns lastUsedAction directly
 * to the player's LastUsedAction, so each later execution overwrites the earlier value rather than
 * adding to a history.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// プレイヤーの直近で使われたカードの行動設定
    /// </summary>
    class SetPlayerLastUsedAction : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly LastUsedAction lastUsedAction;
        public SetPlayerLastUsedAction(PlayerNo playerNo, LastUsedAction lastUsedAction) { this.playerNo = playerNo; this.lastUsedAction = lastUsedAction; }

        /// <summary>
        /// プレイヤーに直近で使用した
        /// カードの行動型を設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(playerNo);
            player.LastUsedAction = lastUsedAction;
        }
    }
}
