/*
 * Completes once the wave turn reaches Required, which is one higher on the first wave (3 becomes
 * 4). Before duel turn 2 the value is 1, and no progress text is shown.
 */
namespace EvtaRel.Duel.Objective
{
    internal class WaveTurnElapsed : GreaterObjectiveBase
    {
        public WaveTurnElapsed(string progressFormat, int required, bool isFirstWave) : base(progressFormat, isFirstWave ? required + 1 : required)
        {
        }

        public override string GetProgress()
        {
            return string.Empty;
        }

        public override int CalcCurrentValue(Duel duel)
        {
            if (duel.Turn < 2)
                return 1;
            else
                return duel.WaveTurn;
        }
    }
}
