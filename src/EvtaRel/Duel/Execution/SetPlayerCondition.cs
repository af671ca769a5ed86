/*
 * Gives a player condition to the player selected by PlayerNo.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetPlayerCondition : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly PlayerCondition PlayerCondition;
        public SetPlayerCondition(PlayerNo playerNo, PlayerCondition playerCondition) { this.PlayerNo = playerNo; this.PlayerCondition = playerCondition; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // Players are addressed by PlayerNo and not by card id, so this step makes no
            // battlefield lookup.
            var player = duel.GetPlayer(this.PlayerNo);

            player.SetCondition(this.PlayerCondition);
        }
    }
}
