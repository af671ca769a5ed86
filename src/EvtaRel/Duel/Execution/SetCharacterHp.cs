/*
 * Sets the current HP of the character in a card's slot to a result computed beforehand.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterHp : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;
        [JsonProperty]
        public readonly int ResultHp;
        [JsonProperty]
        public readonly int ModifiedHp;
        [JsonProperty]
        public bool HasShot;
        [JsonProperty]
        public bool HasFloatingMessage;
        /// <summary>
        /// Only cardId and resultHp are required, and the others default to 0 or false. For
        /// example, new SetCharacterHp(3, 10) stores ResultHp 10 and ModifiedHp 0.
        /// </summary>
        public SetCharacterHp(int cardId, int resultHp, int modifiedHp = 0, bool hasShot = false, bool hasFloatingMessage = false) { this.CardId = cardId; this.ResultHp = resultHp; this.ModifiedHp = modifiedHp; this.HasShot = hasShot; this.HasFloatingMessage = hasFloatingMessage; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(CardId);

            // If the card has no slot, nothing is changed.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // ResultHp is handed over as the new HP value; it is not added to the current HP.
                character.SetHP(ResultHp);
            }
        }
    }
}
