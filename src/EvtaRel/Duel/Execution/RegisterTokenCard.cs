/*
 * Registers a token card for a player by passing the stored player number and CardDesc to
 * Duel.RegisterTokenCard when executed. Both fields are private but serialized through
 * JsonProperty.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class RegisterTokenCard : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo playerNo;

        [JsonProperty]
        private readonly CardDesc card;
        public RegisterTokenCard(PlayerNo playerNo, CardDesc card) { this.playerNo = playerNo; this.card = card; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            duel.RegisterTokenCard(this.playerNo, this.card);
        }
    }
}
