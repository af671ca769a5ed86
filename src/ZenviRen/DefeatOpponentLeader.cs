/*
 * Tracks bringing the opponent's HP to zero or below.
 */
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public class DefeatOpponentLeader : SubObjectiveBase
    {
        public DefeatOpponentLeader(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }

        private int OpponentLeaderHp => 0;

        protected override bool CheckSuccess(Duel duel)
        {
            return duel.OpponentPlayer.HP <= OpponentLeaderHp;
        }

        protected override bool CheckFailure(Duel duel)
        {
            // Failure is any end of the duel, checked without regard to whether the HP threshold
            // was met.
            return duel.IsDuelEnd;
        }
    }
}
