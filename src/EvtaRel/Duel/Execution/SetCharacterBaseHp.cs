/*
 * Sets the base HP of the character in a card's slot, and skips cards that have no slot on the
 * battlefield.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetCharacterBaseHp : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;
        [JsonProperty]
        public readonly int BaseHp;
        [JsonProperty]
        public bool HasShot;
        /// <summary>
        /// HasShot becomes true when either flag is set. For example, hasShot false with
        /// overrideCurrentHp true stores true, so the two inputs cannot be told apart afterward.
        /// </summary>
        public SetCharacterBaseHp(int cardId, int baseHp, bool hasShot = false, bool overrideCurrentHp = false) { this.CardId = cardId; this.BaseHp = baseHp; this.HasShot = hasShot || overrideCurrentHp; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(CardId);

            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // Only the base value is passed on; any effect on current HP is up to SetBaseHP.
                character.SetBaseHP(BaseHp);
            }
        }
    }
}
