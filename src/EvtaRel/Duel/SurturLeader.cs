/*
 * A leader carrying a FlameDamage value read from the LeaderValue1 parameter; without a present,
 * nonempty value it stays 0.
 */
using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class SurturLeader : Leader
    {
        public int FlameDamage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Passes null as the original name, so GetLeaderNameForLeaderSkill returns this leader's
        /// own Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SurturLeader(string name, int defaultLeaderHp, bool isLeaderSkillUsable,
                            Dictionary<string, string> parameters) :
            base(name, defaultLeaderHp, isLeaderSkillUsable, null)
        {
            if (parameters != null && parameters.ContainsKey("LeaderValue1") &&
                parameters["LeaderValue1"].IsNullOrEmpty() == false)
            {
                // Text such as "30" gives FlameDamage 30; non-numeric text makes int.Parse throw.
                FlameDamage = int.Parse(parameters["LeaderValue1"]);
            }
        }
    }
}
