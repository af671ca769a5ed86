/*
 * Tracks clearing the battlefield of characters after a knock-out; both players' knock-out counts
 * are summed, so one by either side qualifies.
 */
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// 전투 완수(전투에서 적 캐릭터카드를 파괴함.)
    /// 상대캐릭터가 모두 파괴됨.
    /// </summary>
    public class MakeEmptyBattlefield : SubObjectiveBase
    {
        public MakeEmptyBattlefield(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }

        protected override bool CheckSuccess(Duel duel)
        {
            int myPlayerKnockOutCount = 0;
            int opponentPlayerKnockOutCount =0;

            myPlayerKnockOutCount = duel.UserPlayer.Records.Get(ObjectiveType.KnockOut);
            opponentPlayerKnockOutCount = duel.OpponentPlayer.Records.Get(ObjectiveType.KnockOut);

            // Without any knock-out an empty field does not count, e.g. 0 + 0 returns false even
            // with no slots.
            if (myPlayerKnockOutCount + opponentPlayerKnockOutCount > 0)
                return duel.Battlefield.GetCharacterSlots().Count == 0;

            return false;
        }

        protected override bool CheckFailure(Duel duel)
        {
            // Relies on Result, held by the base class, rather than rechecking success.
            return duel.IsDuelEnd && !(Result==SubObjectiveResult.Success);
        }

    }
}
