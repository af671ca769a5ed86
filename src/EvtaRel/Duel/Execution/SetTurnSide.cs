/*
 * Passes the turn to the given player.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetTurnSide : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;

        public SetTurnSide(PlayerNo playerNo)
        {
            this.PlayerNo = playerNo;
        }

        public override void Execute(Duel duel)
        {
            duel.TurnSide = this.PlayerNo;
            // LastUsedEventCardInfo is reset on every call, even when the same side is set again.
            duel.LastUsedEventCardInfo = null;
        }
    }
}
