/*
 * Sets a guild-wide daily donation limit plus per-rarity donation and request limits. Reading a
 * rarity that has no key with the dictionary indexer throws KeyNotFoundException.
 */
using EvtaRel;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class GuildCardDonationLimitData
    {
        public int DailyDonationLimit;
        public Dictionary<CardRarity, int> DonationLimit;
        public Dictionary<CardRarity, int> RequestLimit;


        public GuildCardDonationLimitData(int DailyDonationLimit, Dictionary<CardRarity, int> DonationLimit, Dictionary<CardRarity, int> RequestLimit)
        {
            this.DailyDonationLimit = DailyDonationLimit;
            this.DonationLimit = DonationLimit;
            this.RequestLimit = RequestLimit;
        }
    }
}
