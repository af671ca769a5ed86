/*
 * Compares filled battlefield slots, recomputing both values on each poll. Current is this
 * player's count and Required is the opponent's count. With 2 own slots and 3 opposing, 2 <= 3
 * completes the objective.
 */
namespace EvtaRel.Duel.Objective
{
    public class MoreCharacter : LessObjectiveBase
    {
        public PlayerNo PlayerNo { get; private set; }

        public MoreCharacter(PlayerNo playerNo, string progressFormat, int required)
            : base(progressFormat, required, true)
        {
            this.PlayerNo = playerNo;
        }

        public override int CalcCurrentValue(Duel duel)
        {
            return duel.Battlefield.GetFilledSlots(PlayerNo).Count;
        }

        public override int CalcRequiredValue(Duel duel)
        {
            return duel.Battlefield.GetFilledSlots(PlayerNoExtMethod.GetOppositePlayerNo(PlayerNo)).Count;
        }
    }
}
