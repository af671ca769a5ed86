/*
 * A leader carrying a HealPoint value, taken from the LeaderValue1 parameter when present and
 * nonempty, otherwise 100.
 */
using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class HelaLeader : Leader
    {
        public int HealPoint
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
        public HelaLeader(string name, int defaultLeaderHp, bool isLeaderSkillUsable,
                          Dictionary<string, string> parameters) :
            base(name, defaultLeaderHp, isLeaderSkillUsable, null)
        {
            HealPoint = 100;
            if (parameters != null && parameters.ContainsKey("LeaderValue1") &&
                parameters["LeaderValue1"].IsNullOrEmpty() == false)
            {
                // Text such as "250" gives HealPoint 250; non-numeric text makes int.Parse throw.
                HealPoint = int.Parse(parameters["LeaderValue1"]);
            }
        }
    }
}
