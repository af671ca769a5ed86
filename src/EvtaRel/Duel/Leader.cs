/*
 * Holds leader data fixed at construction: name, default HP, a skill-usable flag and an optional
 * original name used for skill checks. CheckLeaderSkillUsable passes only when the flag is set and
 * the skill name matches the target.
 */
using Melvezo;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class Leader
    {
        public readonly string Name;
        public readonly int DefaultLeaderHp;
        public readonly bool IsLeaderSkillUsable;
        public readonly string OriginalLeaderName;
        public Leader(string name, int defaultLeaderHp, bool isLeaderSkillUsable, string originalLeaderName) { Name = name; DefaultLeaderHp = defaultLeaderHp; IsLeaderSkillUsable = isLeaderSkillUsable; OriginalLeaderName = originalLeaderName; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeaderNameForLeaderSkill()
        {
            // Falls back to Name when IsNullOrEmpty reports no original name; Name "A" with
            // original "B" gives "B".
            return OriginalLeaderName.IsNullOrEmpty() ? Name : OriginalLeaderName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckLeaderSkillUsable(string targetName)
        {
            // A leader whose IsLeaderSkillUsable is false never passes, whatever the name.
            return (IsLeaderSkillUsable && GetLeaderNameForLeaderSkill() == targetName);
        }
    }
}
