/*
 * Counts the player's leader-damage records in the current wave against a count-up target.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Objective
{
    internal class LeaderDamaged : GreaterObjectiveBase
    {
        [JsonProperty]
        public PlayerNo PlayerNo { get; private set; }

        /// <summary>
        /// Serialized with the objective; while it is true, the next CalcCurrentValue clears the
        /// player's wave records before counting.
        /// </summary>
        [JsonProperty]
        protected bool FirstTimeReset { get; set; }
        public LeaderDamaged(PlayerNo playerNo, string progressFormat, int required) : base(progressFormat, required) { PlayerNo = playerNo; FirstTimeReset = true; }

        public override string GetProgress()
        {
            if (string.IsNullOrEmpty(progressFormat))
                return string.Empty;

            // When only one hit is needed, no progress text is shown; once the objective is met,
            // the fixed literal replaces the format.
            if (Required == 1)
                return string.Empty;

            return string.Format(Current >= Required ? "완료" : progressFormat, Current, Required);
        }

        public override int CalcCurrentValue(Duel duel)
        {
            // Update skips computing on its first call, so this reset happens on the second Update
            // and discards records made before it.
            if (FirstTimeReset)
            {
                duel.Wave.Records[this.PlayerNo].Reset();
                FirstTimeReset = false;
            }

            List<string> filter = new List<string>() { "LeaderDamaged" };
            var result = duel.Wave.Records[this.PlayerNo].Get(filter);

            return result;
        }
    }
}
