/*
 * Execution that looks up a card in the given player's own deck, not duel-wide, and adds its
 * descriptor to that player's used zone.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddCardToUsedZone : ExecutionBase {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly int cardId;
        [JsonProperty]
        private readonly bool isToken;
        public AddCardToUsedZone(PlayerNo playerNo, int cardId, bool isToken) { this.playerNo = playerNo; this.cardId = cardId; this.isToken = isToken; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(playerNo);
            var deck = player.GetDeck();
            var cardDesc = deck.FindCardById(cardId);
            // A failed lookup is skipped only when isToken is set; for a non-token the lookup
            // result is passed to AddCard as it is.
            if (cardDesc == null && isToken) {
                return;
            }
            var usedZone = player.GetUsedZone();
            usedZone.AddCard(cardDesc);
        }
    }
}
