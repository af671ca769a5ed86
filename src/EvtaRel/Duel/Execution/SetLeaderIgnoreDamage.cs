/*
 * Switches whether a player's leader ignores incoming damage by passing IgnoreDamage to the
 * player's SetIgnoreDamage. IsPresentation is stored in the JSON but plays no part in Execute.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetLeaderIgnoreDamage : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly bool IgnoreDamage;
        [JsonProperty]
        public readonly bool IsPresentation;
        public SetLeaderIgnoreDamage(PlayerNo playerNo, bool ignoreDamage, bool isPresentation) { this.PlayerNo = playerNo; this.IgnoreDamage = ignoreDamage; this.IsPresentation = isPresentation; }

        /// <summary>
        /// リーダーが受けるダメージの無視を設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            player.SetIgnoreDamage(IgnoreDamage);
        }
    }
}
