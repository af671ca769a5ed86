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

        /// <summary>
        /// リーダーが受けるダメージの無視を設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            // IsPresentation is not read; only the ignore-damage flag is applied.
            Player player = duel.GetPlayer(PlayerNo);
            player.SetIgnoreDamage(IgnoreDamage);
        }
    }
}
