/*
 * Describes one advanced arena tier: an index, a score band from min to max, score changes for a
 * win, a loss and a reset, and three reward names.
 */
using System;


namespace ZenviRen.Protocol
{
    public class AdvancedArenaTierData
    {
        public string Name;
        public string Category;
        public int Index;
        public int ScoreMinRange;
        public int ScoreMaxRange;
        public int WinScore;
        public int LoseScore;
        public int ResetScore;
        public string PromoteRewardName;
        public string DailyRewardName;
        public string SeasonRewardName;
    }
}
