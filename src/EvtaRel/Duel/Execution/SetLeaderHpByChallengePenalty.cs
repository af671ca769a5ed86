/*
 * Sets a player's leader HP to the given Hp value. Penalty is serialized alongside it, but Execute
 * does not subtract or otherwise use it, and unlike SetLeaderHp it does not raise
 * NeedMatchStateUpdate.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetLeaderHpByChallengePenalty : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly int Hp;
        [JsonProperty]
        public readonly int Penalty;
        public SetLeaderHpByChallengePenalty(PlayerNo playerNo, int hp, int penalty) { this.PlayerNo = playerNo; this.Hp = hp; this.Penalty = penalty; }

        /// <summary>
        /// リーダーのHPを設定する
        /// </summary>
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            player.SetHp(Hp);
        }
    }
}
