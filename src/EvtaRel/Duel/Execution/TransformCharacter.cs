/*
 * Replaces a battlefield character with a new one built from another card, in the same slot.
 * Execute finds the target's slot, removes the old character, builds a Character from the
 * transform card's description, its card data and the duel's enhance table, and recruits it into
 * that slot.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class TransformCharacter : ExecutionBase
    {
        [JsonProperty] public readonly int TargetCharacterId;
        [JsonProperty] public readonly int TransformCardId;
        [JsonProperty] public readonly int Attack;
        [JsonProperty] public readonly int ModifeidAttack;
        [JsonProperty] public readonly int Hp;
        [JsonProperty] public readonly int ModifeidHp;
        public TransformCharacter(int targetCharacterId, int transformCardId, int attack, int modifeidAttack, int hp, int modifeidHp) { this.TargetCharacterId = targetCharacterId; this.TransformCardId = transformCardId; this.Attack = attack; this.ModifeidAttack = modifeidAttack; this.Hp = hp; this.ModifeidHp = modifeidHp; }

        public override void Execute(Duel duel)
        {
            var prevCharacter = duel.Battlefield.FindSlot(this.TargetCharacterId);
            // A target no longer on the battlefield makes the transform a no-op.
            if (prevCharacter != null)
            {
                var battlefield = duel.Battlefield;
                battlefield.RemoveCharacter(this.TargetCharacterId);
                var cardDesc = duel.FindCardDesc(this.TransformCardId);

                var newCharacterData = duel.CardFactory.GetCardData(cardDesc);
                var newCharacter = new Character(cardDesc, newCharacterData,
                    duel.CardEnhanceTable.EnhanceTable);
                // The slot found before removal supplies the position, so the new character takes
                // the old one's place.
                battlefield.RecruitCharacter(prevCharacter.SlotEnum, newCharacter);
            }
        }
    }
}
