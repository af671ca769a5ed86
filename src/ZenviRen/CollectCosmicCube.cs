/*
 * Tracks reaching a resource count set by the first objective value: success may come at any
 * point, and failure only once the duel ends short of it, e.g. 4 of 5.
 */
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public class CollectCosmicCube : SubObjectiveBase
    {
        public CollectCosmicCube(string subObjectiveID, string[] values_) : base(subObjectiveID, values_)
        {

        }
        private int TargetCount => values[0].ToInt();

        protected override bool CheckSuccess(Duel duel)
        {
            return duel.GetPlayer(duel.MyPlayerNo).ResourceCount >= TargetCount;
        }

        protected override bool CheckFailure(Duel duel)
        {
            return duel.IsDuelEnd && !CheckSuccess(duel);
        }

    }
}
