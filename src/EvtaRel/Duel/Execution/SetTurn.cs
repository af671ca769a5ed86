/*
 * Overwrites the duel's turn number with the serialized value.
 */
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class SetTurn : ExecutionBase
    {
        [JsonProperty] public readonly int Turn;

        [JsonConstructor]
        public SetTurn(int turn)
        {
            this.Turn = turn;
        }

        public override void Execute(Duel duel)
        {
            duel.Turn = this.Turn;
        }
    }
}
