/*
 * Tracks how many all-out attacks one player has made in the current wave, reading the count from
 * that player's wave record under the "AllOutAttack" key and showing it as formatted progress
 * text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Objective
{
    /// <summary>
    /// Counts all-out attacks by one player, clearing the record once on first use.
    /// </summary>
    internal class AllOutAttackCount : GreaterObjectiveBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerNo playerNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool firstTimeReset = true;

        [JsonProperty]
        public PlayerNo PlayerNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return playerNo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { playerNo = value; }
        }

        [JsonProperty]
        protected bool FirstTimeReset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return firstTimeReset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { firstTimeReset = value; }
        }

        /// <summary>
        /// Returns empty text when there is no format or only one attack is required; otherwise
        /// fills the format with current and required, e.g. "{0}/{1}" with 2 and 5 gives "2/5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetProgress()
        {
            if (string.IsNullOrEmpty(progressFormat))
            {
                return string.Empty;
            }

            if (Required == 1)
            {
                return string.Empty;
            }

            if (Current < Required)
            {
                return string.Format(progressFormat, Current, Required);
            }

            // Once Current reaches Required a fixed literal is returned; it has no placeholders,
            // so the two arguments do not appear in the text.
            return string.Format("완료", Current, Required);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcCurrentValue(Duel duel)
        {
            // The first call wipes the player's wave record so earlier attacks are not counted;
            // the flag is serialized, so a restored objective does not wipe it again.
            if (firstTimeReset)
            {
                duel.Wave.Records[this.PlayerNo].Reset();
                firstTimeReset = false;
            }

            var targets = new List<string>();

            targets.Add("AllOutAttack");
            var current = duel.Wave.Records[this.PlayerNo].Get(targets);

            return current;
        }
    }
}
