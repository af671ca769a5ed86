/*
 * Sets the maximum HP of the character in a card's slot to a given result.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterMaxHp : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;
        [JsonProperty]
        public readonly int ResultHp;
        [JsonProperty]
        public readonly bool HasShot;
        /// <summary>
        /// Unlike SetCharacterHp, hasShot has no default here, so every caller must state it.
        /// </summary>
        public SetCharacterMaxHp(int cardId, int resultHp, bool hasShot) { this.CardId = cardId; this.ResultHp = resultHp; this.HasShot = hasShot; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(CardId);

            // An unknown card id changes nothing.
            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // ResultHp is passed on as the new maximum; it is not an adjustment.
                character.SetMaxHp(ResultHp);
            }
        }
    }
}
