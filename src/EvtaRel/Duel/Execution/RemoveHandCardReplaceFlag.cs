/*
 * Clears the IsReplaced mark on every card currently in one player's hand when executed; cards
 * outside the hand keep their mark. The player number is private but serialized through
 * JsonProperty.
 */
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class RemoveHandCardReplaceFlag : ExecutionBase
    {
        [JsonProperty]
        private readonly PlayerNo playerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public RemoveHandCardReplaceFlag(PlayerNo playerNo)
        {
            this.playerNo = playerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Player operationPlayer = duel.GetPlayer(this.playerNo);
            Hand hand = operationPlayer.GetHand();
            foreach (var card in hand.GetCardList())
            {
                card.IsReplaced = false;
            }
        }
    }
}
