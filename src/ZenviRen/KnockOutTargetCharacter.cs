/*
 * Tracks removing a named character, taken from the first objective value, by searching the
 * battlefield for slots matching that name.
 */
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// 상대 캐릭터카드 파괴
    /// </summary>
    public class KnockOutTargetCharacter : SubObjectiveBase
    {
        public KnockOutTargetCharacter(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }
        private string CharacterName => values[0];

        protected override bool CheckSuccess(Duel duel)
        {
            var findTargetCharacterSlot = duel.Battlefield.FindSlots(CharacterName);
            // Success also holds if no matching slot ever existed.
            return findTargetCharacterSlot.Count == 0;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return duel.IsDuelEnd && !CheckSuccess(duel);
        }
    }
}
