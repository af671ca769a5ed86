/*
 * Tracks winning without ever using a card of one cost, taken from the first objective value and
 * used as the key into the player's record of uses by cost.
 */
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public class ClearWithoutUsingNCostCard : SubObjectiveBase
    {
        public ClearWithoutUsingNCostCard(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }
        private int DoNotUse => values[0].ToInt();

        protected override bool CheckSuccess(Duel duel)
        {
            var me = duel.GetPlayer(duel.MyPlayerNo);            
            var count = me.Records.Get(ObjectiveType.UseCardWhoseCostIsN, DoNotUse.ToString());
           
            return (count == 0 && duel.OpponentPlayer.HP <= 0);
        }

        protected override bool CheckFailure(Duel duel)
        {
            var me = duel.GetPlayer(duel.MyPlayerNo);
            var count = me.Records.Get(ObjectiveType.UseCardWhoseCostIsN, DoNotUse.ToString());
            // One recorded use at that cost fails at once; otherwise any duel end counts as
            // failure.
            return (count > 0 || duel.IsDuelEnd);
        }

    }
}
