/*
 * Tracks a count-up objective that is met once a value computed from the duel by a subclass
 * reaches Required. A caller polls Update to learn whether the shown progress changed, and calls
 * IsEndWave to detect completion. IsEndWave reports completion once and then freezes Update until
 * SetBase rearms the objective. GetProgress renders Current and Required through a format string.
 */
namespace EvtaRel.Duel.Objective
{
    public abstract class GreaterObjectiveBase : IObjective
    {
        public int Current { get; private set; }

        public int Required { get; private set; }

        protected string progressFormat;

        private bool needToUpdate;
        private bool needToEndWave;

        protected GreaterObjectiveBase() // needed for json serialize
        {
        }
        protected GreaterObjectiveBase(string progressFormat, int required) { this.progressFormat = progressFormat; Required = required; needToUpdate = true; }

        /// <summary>
        /// Returns true when the display should refresh. The first call after construction or
        /// SetBase returns true without computing, so CalcCurrentValue first runs on the second
        /// call.
        /// </summary>
        public bool Update(Duel duel)
        {
            if (needToEndWave)
            {
                return false;
            }
            else if (needToUpdate)
            {
                needToUpdate = false;
                return true;
            }

            var current = CalcCurrentValue(duel);
            if (current != Current)
            {
                Current = current;
                return true; // manager content update
            }

            return false;
        }

        /// <summary>
        /// Rearms the objective by setting Current back to 0 and clearing both flags; a null or
        /// empty format keeps the previous one.
        /// </summary>
        public virtual void SetBase(PlayerNo playerNo_, string progressFormat_, int requiredValue_, int requiredTurn_, bool needUpdateRequired_ = false)
        {
            Current = 0;
            Required = requiredValue_;
            needToUpdate = true;
            needToEndWave = false;
            if (!string.IsNullOrEmpty(progressFormat_))
                progressFormat = progressFormat_;
        }

        public bool IsCompleted()
        {
            return Current >= Required;
        }

        /// <summary>
        /// This is a latch: with Required 3, the call that first sees Current at 3 returns true,
        /// later calls return false, and Update stops reporting changes.
        /// </summary>
        public bool IsEndWave()
        {
            if (needToEndWave)
            {
                return false;
            }

            bool isCompleted = Current >= Required;

            if (isCompleted)
            {
                needToEndWave = true;
            }

            return isCompleted;
        }

        public virtual string GetProgress()
        {
            if (string.IsNullOrEmpty(progressFormat))
                return string.Empty;

            return string.Format(progressFormat, Current, Required);
        }

        public int GetRequired()
        {
            return Required;
        }

        public void SetSkip()
        {
            Current = Required;
        }

        public bool IsReverseSubQuest()
        {
            return false;
        }

        public abstract int CalcCurrentValue(Duel duel);
    }
}
