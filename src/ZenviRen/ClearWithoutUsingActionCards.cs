/*
 * Tracks a sub-objective of winning the duel without the user player playing any action card. Both
 * checks query the user's use-card records, filtered to the action-card kind.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen
{
    public class ClearWithoutUsingActionCards : SubObjectiveBase
    {
        public ClearWithoutUsingActionCards(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }

        protected override bool CheckSuccess(Duel duel)
        {
            var useCardRecords = duel.UserPlayer.UseCardRecords;
            List<string> recordList = useCardRecords.GetList(new List<string> { UseCardEnum.ActionCard.ToString() });

            return CheckMyPlayerWin(duel) && recordList.Count == 0;
        }

        protected override bool CheckFailure(Duel duel)
        {
            var useCardRecords = duel.UserPlayer.UseCardRecords;
            List<string> recordList = useCardRecords.GetList(new List<string> { UseCardEnum.ActionCard.ToString() });

            // Failure comes as soon as one action card is recorded, even mid-duel, or when the
            // opponent wins.
            return CheckOpponentPlayerWin(duel) || recordList.Count > 0;
        }

    }
}
