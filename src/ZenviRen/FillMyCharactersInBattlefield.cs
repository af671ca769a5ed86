/*
 * Tracks how many character slots the user's side of the battlefield holds, against a minimum from
 * the first objective value.
 */
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// 플레이어 필드가 꽉찬 상태에서 턴을 종료하세요.
    ///</summary>
    public class FillMyCharactersInBattlefield : SubObjectiveBase
    {
        public FillMyCharactersInBattlefield(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }

        private int NumberOfCharacters => values[0].ToInt();

        protected override bool CheckSuccess(Duel duel)
        {
            var characterSlots = duel.Battlefield.GetCharacterSlots(duel.MyPlayerNo);
            return characterSlots.Count >= NumberOfCharacters;
        }

        protected override bool CheckFailure(Duel duel)
        {
            var characterSlots = duel.Battlefield.GetCharacterSlots(duel.MyPlayerNo);
            // Falling short mid-duel is not failure; only a duel end with fewer slots fails, e.g.
            // 3 against 5.
            return duel.IsDuelEnd && characterSlots.Count < NumberOfCharacters;
        }
    }
}
