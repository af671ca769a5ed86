/*
 * Serializes a player number and an Active switch for hiding leader HP. Its Execute body is empty,
 * so running it changes no duel state.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetLeaderHideHp : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly bool Active;
        public SetLeaderHideHp(PlayerNo playerNo, bool active) { this.PlayerNo = playerNo; this.Active = active; }

        public override void Execute(Duel duel)
        {
        }
    }
}
