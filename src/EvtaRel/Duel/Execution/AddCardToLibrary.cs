/*
 * Execution that finds a card by id across the whole duel and enqueues its descriptor into the
 * given player's library.
 */
using Newtonsoft.Json;
using EvtaRel;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class AddCardToLibrary : ExecutionBase {
        [JsonProperty]
        private readonly PlayerNo playerNo;
        [JsonProperty]
        private readonly int cardId;
        public AddCardToLibrary(PlayerNo playerNo, int cardId) { this.playerNo = playerNo; this.cardId = cardId; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel) {
            var player = duel.GetPlayer(playerNo);
            var cardDesc = duel.FindCardDesc(cardId);
            // An id that matches no card is ignored, and the library is left untouched.
            if (cardDesc == null)
                return;
            var library = player.GetLibrary();
            library.Enqueue(cardDesc);
        }
    }
}
