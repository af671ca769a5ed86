/*
 * Tracks a count-down objective that is met once a value computed by a subclass drops to Required
 * or below. It can also recompute Required from the duel on every poll. Polling works as in the
 * count-up base: Update reports display changes, and IsEndWave reports completion once and then
 * freezes Update until SetBase rearms the objective.
 */
namespace EvtaRel.Duel.Objective
{
    public abstract class LessObjectiveBase : IObjective
    {
        public int Current { get; private set; }

        public int Required { get; private set; }

        protected string progressFormat;

        private bool needToUpdate;
        private bool needToEndWave;
        private bool needUpdateRequired;

        protected LessObjectiveBase() // needed for json serialize
        {
        }
        /// <summary>
        /// Current starts at required + 1 so the objective is not met before the first real
        /// measurement; with required 5 it starts at 6.
        /// </summary>
        protected LessObjectiveBase(string progressFormat, int required, bool needUpdateRequired) { this.progressFormat = progressFormat; Current = required + 1; Required = required; needToUpdate = true; this.needUpdateRequired = needUpdateRequired; }

        public bool Update(Duel duel)
        {
            int current, required;
            if (needToEndWave)
            {
                // 조건을 달성해서 슬롯 대기하는 중이면 갱신하지 않는다
                return false;
            }
            else if (needToUpdate)
            {
                // 최초 갱신은 무조건 시행한다
                needToUpdate = false;
                return true;
            }

            current = CalcCurrentValue(duel);
            // With needUpdateRequired set, a change in either value refreshes both; otherwise
            // Required keeps its set value.
            if (needUpdateRequired)
            {
                required = CalcRequiredValue(duel);
                if (current != Current || required != Required)
                {
                    Current = current;
                    Required = required;
                    return true; // manager content update
                }
            }
            else
            {
                if (current != Current)
                {
                    Current = current;
                    return true; // manager content update
                }
            }

            return false;
        }

        /// <summary>
        /// Rearms the objective like the constructor: Current starts above the new requiredValue_
        /// and needUpdateRequired is replaced. An empty format keeps the previous one.
        /// </summary>
        public virtual void SetBase(PlayerNo playerNo_, string progressFormat_, int requiredValue_, int requiredTurn_, bool needUpdateRequired_ = false)
        {
            Current = requiredValue_ + 1;

            Required = requiredValue_;
            needToUpdate = true;
            needToEndWave = false;
            this.needUpdateRequired = needUpdateRequired_;
            if (!string.IsNullOrEmpty(progressFormat_))
                progressFormat = progressFormat_;
        }

        public bool IsCompleted()
        {
            return Current <= Required;
        }

        /// <summary>
        /// Returns true only on the first call that finds the objective met; the latch then makes
        /// Update return false.
        /// </summary>
        public bool IsEndWave()
        {
            if (needToEndWave)
            {
                return false;
            }

            bool isCompleted = Current <= Required;

            if (isCompleted)
            {
                needToEndWave = true;
            }

            return isCompleted;
        }
        

        /// <summary>
        /// Unlike SetBase, this stores a null or empty value as given, which makes GetProgress
        /// return an empty string.
        /// </summary>
        public virtual void SetProgressFormat(string progressFormat_)
        {
            progressFormat = progressFormat_;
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

        /// <summary>
        /// Setting Current to Required satisfies the &lt;= test, so IsCompleted and the next
        /// IsEndWave report completion.
        /// </summary>
        public void SetSkip()
        {
            Current = Required;
        }

        public bool IsReverseSubQuest()
        {
            return false;
        }

        public abstract int CalcCurrentValue(Duel duel);
        public abstract int CalcRequiredValue(Duel duel);
    }
}
