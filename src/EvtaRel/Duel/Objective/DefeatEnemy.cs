/*
 * Counts how many enemies of one named kind a player has defeated in the current wave, reading
 * that number from the player's wave record under the key path "Defeat" then RequiredName.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Objective
{
    public class DefeatEnemy : GreaterObjectiveBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerNo playerNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string requiredName;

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
        public string RequiredName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return requiredName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { requiredName = value; }
        }

        [JsonProperty]
        public bool FirstTimeReset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return firstTimeReset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { firstTimeReset = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcCurrentValue(Duel duel)
        {
            // On the first calculation the player's wave record is reset and the flag cleared, so
            // only defeats after that point count; because FirstTimeReset is serialized, a
            // reloaded objective keeps the cleared flag and skips the reset.
            if (FirstTimeReset)
            {
                duel.Wave.Records[this.PlayerNo].Reset();
                FirstTimeReset = false;
            }
            var targets = new List<string>();

            // The two keys are passed in this order, so the record is queried with "Defeat" first
            // and the required name second.
            targets.Add("Defeat");
            targets.Add(RequiredName);
            return duel.Wave.Records[this.PlayerNo].Get(targets);
        }
    }
}
