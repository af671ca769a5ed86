/*
 * Completes when the given player's HP falls to Required or below. Required stays fixed because
 * the base is built with needUpdateRequired false, so CalcRequiredValue just returns it.
 */
namespace EvtaRel.Duel.Objective
{
    public class LeaderHpRemained : LessObjectiveBase
    {
        public PlayerNo PlayerNo { get; private set; }

        public LeaderHpRemained(PlayerNo playerNo, string progressFormat, int required)
            : base(progressFormat, required, false)
        {
            this.PlayerNo = playerNo;
        }

        public override int CalcCurrentValue(Duel duel)
        {
            return duel.GetPlayer(this.PlayerNo).HP;
        }

        public override int CalcRequiredValue(Duel duel)
        {
            return Required;
        }
    }
}
