/*
 * Overwrites the elapsed-turn count of one condition held by a player.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetPlayerConditionElapsedTurn : ExecutionBase
    {
        [JsonProperty]
        readonly PlayerNo playerNo;
        [JsonProperty]
        readonly int conditionId;
        [JsonProperty]
        readonly int turn;
        public SetPlayerConditionElapsedTurn(PlayerNo playerNo, int conditionId, int turn) { this.playerNo = playerNo; this.conditionId = conditionId; this.turn = turn; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // The player is taken from its number. Finding the condition by id is left to the
            // player's SetConditionElapsedTurn, which receives turn as the new count.
            var player = duel.GetPlayer(playerNo);

            player.SetConditionElapsedTurn(conditionId, turn);
        }
    }
}
