/*
 * Changes which player controls a card by passing the duel and the new PlayerNo to the card's
 * description object.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterController : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;

        [JsonProperty]
        public readonly PlayerNo NewController;

        [JsonProperty]
        public readonly bool IsPresentation;
        public SetCharacterController(int cardId, PlayerNo newController, bool isPresentation) { this.CardId = cardId; this.NewController = newController; this.IsPresentation = isPresentation; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            // The card is found through the duel's card descriptions, not through a battlefield
            // slot.
            CardDesc cardDesc = duel.FindCardDesc(CardId);
            cardDesc.SetController(duel, NewController);
        }
    }
}
