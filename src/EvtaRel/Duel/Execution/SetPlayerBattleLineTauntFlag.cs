/*
 * Gives a player a battle-line taunt flag by passing the taunting card's ID to the player's
 * SetBattleLineTauntFlag. The execution holds only the player number and that card ID.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetPlayerBattleLineTauntFlag : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly int tauntCardId;
        public SetPlayerBattleLineTauntFlag(PlayerNo playerNo, int tauntCardId) { this.playerNo = playerNo; this.tauntCardId = tauntCardId; }

        /// <summary>
        /// プレイヤーに戦闘ラインの挑発フラグとして
        /// 挑発するカードのIDを設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(playerNo);
            player.SetBattleLineTauntFlag(tauntCardId);
        }
    }
}
