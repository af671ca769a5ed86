/*
 * Describes guild levels in two shapes. GuildLevelRawData is a flat row with request and donate
 * counts: plain ints for common and uncommon cards, nullable ints for rare cards, plus seven
 * nullable weekday flags for rare requests. GuildLevelData keeps the level, member count and daily
 * limit. It moves the per-rarity counts into RequestLimits and DonationLimits dictionaries keyed
 * by CardRarity, and folds the seven flags into one DayOfWeeks value.
 */
using EvtaRel;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class GuildLevelRawData
    {
        public int Level;
        public int MemberCount;
        public int DailyDonateLimit;
        public int CommonRequestCount;
        public int CommonDonateCount;
        public int UncommonRequestCount;
        public int UncommonDonateCount;
        /// <summary>
        /// The rare counts are nullable while the common and uncommon counts are not, so a level
        /// can leave rare requests and donations undefined.
        /// </summary>
        public int? RareRequestCount;
        public int? RareDonateCount;
        /// <summary>
        /// Each of these seven flags has three states (true, false and null), and all of them
        /// together become the single RareRequestDayOfWeeks value in GuildLevelData.
        /// </summary>
        public bool? RareRequestSunday;
        public bool? RareRequestMonday;
        public bool? RareRequestTuesday;
        public bool? RareRequestWednesday;
        public bool? RareRequestThursday;
        public bool? RareRequestFriday;
        public bool? RareRequestSaturday;


        public GuildLevelRawData(int Level, int MemberCount, int DailyDonateLimit, int CommonRequestCount, int CommonDonateCount, int UncommonRequestCount,
            int UncommonDonateCount, int? RareRequestCount, int? RareDonateCount, bool? RareRequestSunday, bool? RareRequestMonday, bool? RareRequestTuesday,
            bool? RareRequestWednesday, bool? RareRequestThursday, bool? RareRequestFriday, bool? RareRequestSaturday)
        {
            this.Level = Level;
            this.MemberCount = MemberCount;
            this.DailyDonateLimit = DailyDonateLimit;
            this.CommonRequestCount = CommonRequestCount;
            this.CommonDonateCount = CommonDonateCount;
            this.UncommonRequestCount = UncommonRequestCount;
            this.UncommonDonateCount = UncommonDonateCount;
            this.RareRequestCount = RareRequestCount;
            this.RareDonateCount = RareDonateCount;
            this.RareRequestSunday = RareRequestSunday;
            this.RareRequestMonday = RareRequestMonday;
            this.RareRequestTuesday = RareRequestTuesday;
            this.RareRequestWednesday = RareRequestWednesday;
            this.RareRequestThursday = RareRequestThursday;
            this.RareRequestFriday = RareRequestFriday;
            this.RareRequestSaturday = RareRequestSaturday;
        }
    }


    public class GuildLevelData
    {
        public int Level;
        public int MemberCount;
        public int DailyDonationLimit;
        /// <summary>
        /// A rarity missing from this dictionary has no entry at all, so TryGetValue returns false
        /// rather than yielding a limit of zero.
        /// </summary>
        public Dictionary<CardRarity, int> RequestLimits;
        public Dictionary<CardRarity, int> DonationLimits;
        public DayOfWeeks RareRequestDayOfWeeks;


        /// <summary>
        /// Both dictionaries are stored by reference and share a type. They come request-first
        /// here, while the GuildCardDonationLimitData constructor takes donation first, so passing
        /// them in the wrong order still compiles.
        /// </summary>
        public GuildLevelData(int Level, int MemberCount, int DailyDonationLimit, Dictionary<CardRarity, int> RequestLimits, Dictionary<CardRarity, int> DonationLimits,
            DayOfWeeks RareRequestDayOfWeeks)
        {
            this.Level = Level;
            this.MemberCount = MemberCount;
            this.DailyDonationLimit = DailyDonationLimit;
            this.RequestLimits = RequestLimits;
            this.DonationLimits = DonationLimits;
            this.RareRequestDayOfWeeks = RareRequestDayOfWeeks;
        }
    }
}
