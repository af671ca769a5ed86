/*
 * Removes a condition from a player by id when executed, handing the duel itself to
 * Player.RemoveCondition along with the condition id. Both fields are private and serialized
 * through JsonProperty.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class RemovePlayerCondition : ExecutionBase
    {
        [JsonProperty]
        private PlayerNo playerNo;
        [JsonProperty]
        private int conditionId;
        public RemovePlayerCondition(PlayerNo playerNo, int conditionId) { this.playerNo = playerNo; this.conditionId = conditionId; }

        #region execute
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player player = duel.GetPlayer(this.playerNo);
            player.RemoveCondition(duel, this.conditionId);
        }
        #endregion
    }
}
