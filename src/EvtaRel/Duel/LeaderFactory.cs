/*
 * Builds a Leader from its name, choosing a subclass for two exact names and a plain Leader for
 * every other name.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public static class LeaderFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Leader CreateLeader(string name, int defaultLeaderHp, bool isLeaderSkillUsable, string originalLeaderName,
            Dictionary<string, string> parameters)
        {
            // Matching is exact and case-sensitive; the two special leaders drop
            // originalLeaderName and read parameters, while the plain Leader ignores parameters.
            switch (name)
            {
                case "HelaHelaOdinsdottir":
                    return new HelaLeader(name, defaultLeaderHp, isLeaderSkillUsable, parameters);
                case "SurturSurtur":
                    return new SurturLeader(name, defaultLeaderHp, isLeaderSkillUsable, parameters);
            }
            return new Leader(name, defaultLeaderHp, isLeaderSkillUsable, originalLeaderName);
        }
    }
}
