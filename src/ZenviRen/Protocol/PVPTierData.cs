/*
 * Describes one PVP tier: index, trophy value, loss score, streak bonus, and the names of the win,
 * loss and promotion rewards.
 */
using System;


namespace ZenviRen.Protocol
{
    public class PVPTierData
    {
        public string Name;
        public string Category;
        public int Index;
        public int Trophy;
        public int LoseScore;
        public int StreakBonus;
        public string WinRewardName;
        public string LoseRewardName;
        public string PromoteRewardName;
    }
}
