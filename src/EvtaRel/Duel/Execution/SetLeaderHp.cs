/*
 * Sets a player's leader HP to Hp and raises NeedMatchStateUpdate on the duel. Damage and
 * IsPresentation travel with the execution in JSON, but Execute reads neither.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetLeaderHp : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly int Hp;
        // 負けたときに回復した分が演出に出るようにする対応
        [JsonProperty]
        public readonly int Damage;
        [JsonProperty]
        public readonly bool IsPresentation;
        /// <summary>
        /// isPresentation defaults to false, so callers may omit it.
        /// </summary>
        public SetLeaderHp(PlayerNo playerNo, int hp, int damage, bool isPresentation = false) { this.PlayerNo = playerNo; this.Hp = hp; this.Damage = damage; this.IsPresentation = isPresentation; }

        /// <summary>
        /// リーダーのHPを設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            player.SetHp(Hp);
            duel.NeedMatchStateUpdate = true;
        }
    }
}
