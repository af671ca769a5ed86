/*
 * Execution that finds a card by id across the whole duel and gives its descriptor to the given
 * player's hand.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddHandCard : ExecutionBase {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly int CardId;
        public AddHandCard(PlayerNo playerNo, int cardId) { this.PlayerNo = playerNo; this.CardId = cardId; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(PlayerNo);
            // Unlike AddCardToLibrary, the lookup result is not checked for null before it is
            // handed to the player.
            var cardDesc = duel.FindCardDesc(CardId);
            player.AddHandCard(cardDesc);
        }
    }
}
