/*
 * Counts how many allied characters recorded for a player are gone from the battlefield, using the
 * ids stored under the "Alliance" key in both that player's wave record and the Unoccupied one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Objective
{
    internal class DefeatAlliance : GreaterObjectiveBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerNo playerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefeatAlliance(PlayerNo playerNo, string progressFormat, int required) : base(progressFormat, required)
        {
            this.PlayerNo = playerNo;
        }

        [JsonProperty]
        public PlayerNo PlayerNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return playerNo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { playerNo = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CalcCurrentValue(Duel duel)
        {
            var targets = new List<string>();
            targets.Add("Alliance");
            var slots = duel.Wave.Records[this.PlayerNo].GetList(targets);
            // Ids from both records are pooled, so an id listed in each is checked and counted
            // twice.
            slots.AddRange(duel.Wave.Records[PlayerNo.Unoccupied].GetList(targets));

            var result = 0;
            foreach (var key in slots)
            {
                // Each entry is turned into an int id; an id still found on the battlefield is
                // skipped, so with ids 3 and 7 where only 7 remains the result is 1.
                var id = Convert.ToInt32(key);
                if (duel.Battlefield.FindCharacter(id) != null)
                {
                    continue;
                }

                result++;
            }

            return result;
        }
    }
}
