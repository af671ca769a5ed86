/*
 * Turns server ranking entries into rows for the PVP rank list. Each PVPRanker becomes a
 * PVPUserData row, and its tier id is resolved through the tier repository. PVPRankData builds two
 * row lists from these rows: a top list and a list around the player. Both lists are padded with
 * blank rows so that the top list has at least ten entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using Newtonsoft.Json;
using PVPTierData = ZenviRen.Data.PVPTierData;

namespace ZenviRen.UI.PVP
{
    public partial class PVPUserData : IScrollItemData
    {
        public int Rank { get; private set; }
        public PVPTierData Tier { get; private set; }
        public string UserName { get; private set; }
        public int Win { get; private set; }
        public int Lose { get; private set; }

        /// <summary>A blank row that pads the list.</summary>
        public PVPUserData() {}

        public PVPUserData(PVPRanker ranker)
        {
            Rank = ranker.rank;
            // A null tier id leaves Tier null, so the row has no tier to show; any other id is
            // looked up in the tier repository.
            Tier = ranker.tier == null ? null : DB.PVPTierDataRepository.Find(ranker.tier);
            UserName = ranker.userName;
            Win = ranker.win;
            Lose = ranker.lose;
        }
    }

    public class PVPRankData
    {
        public List<PVPUserData> TopUsers, NearUsers;

        /// <summary>
        /// Always left at zero by this constructor.
        /// </summary>
        public TimeSpan SeasonEndTime;

        public PVPRankData(List<PVPRanker> topRankers, List<PVPRanker> nearRankers, int? userRank)
        {
            this.TopUsers = new List<PVPUserData>();
            this.NearUsers = new List<PVPUserData>();
            SeasonEndTime = TimeSpan.Zero;
            // Counts the rows still needed to reach ten. With 7 top rankers it ends at 3, giving 3
            // blank rows; with more than ten rankers it goes negative and no blank rows are added.
            int param = 10;
            if (topRankers != null)
            {
                foreach (var topRanker in topRankers)
                {
                    TopUsers.Add(new PVPUserData(topRanker));
                    param--;
                }
            }
            for (int i = 0; i < param; i++)
            {
                TopUsers.Add(new PVPUserData());
            }
            // When the player's rank is unknown or among the top rankers, the near list is the
            // same list object as TopUsers, not a copy.
            if (!userRank.HasValue || topRankers == null ||
                topRankers.Any(item => item.rank == userRank.Value))
            {
                NearUsers = TopUsers;
                return;
            }
            param = 10;
            // Every near ranker is added, but only those with a larger rank number than the player
            // count against the ten. If 4 are ranked below the player, 6 blank rows follow.
            foreach (var topRanker in nearRankers)
            {
                NearUsers.Add(new PVPUserData(topRanker));
                if (topRanker.rank > userRank.Value)
                {
                    param--;
                }
            }
            for (int i = 0; i < param; i++)
            {
                NearUsers.Add(new PVPUserData());
            }
        }
    }
}
