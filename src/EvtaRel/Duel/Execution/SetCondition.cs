/*
 * Attaches a condition to the character in the target card's slot.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetCondition : ExecutionBase
    {
        [JsonProperty]
        public readonly int TargetCardId;
        [JsonProperty]
        public readonly Condition Condition;
        public SetCondition(int targetCardId, Condition condition) { this.TargetCardId = targetCardId; this.Condition = condition; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;
            var slot = battlefield.FindSlot(TargetCardId);

            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                // The slot is marked as having a changed character before the condition is set.
                // Both steps are skipped when the card has no slot.
                slot.UpdateCharacterChanged();

                character.SetConditon(Condition);
            }
        }
    }
}
