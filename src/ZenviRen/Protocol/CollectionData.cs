/*
 * Describes card collections in two shapes. CollectionRawData keeps the card names as one string,
 * with a max count and an optional repeat count. CollectionData holds typed CardName values and a
 * ProgressRewardData, which pairs a max target and its reward with an optional period and periodic
 * reward.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class CollectionRawData
    {
        public string Name;
        public CollectionType Type;
        public string CardNameList;
        public int MaxCount;
        public int? RepeatRewardCount;


        public CollectionRawData(string Name, CollectionType Type, string CardNameList, int MaxCount, int? RepeatRewardCount)
        {
            this.Name = Name;
            this.Type = Type;
            this.CardNameList = CardNameList;
            this.MaxCount = MaxCount;
            this.RepeatRewardCount = RepeatRewardCount;
        }
    }


    public class ProgressRewardData
    {
        public int max;
        public string maxReward;
        public int? period;
        public string periodicReward;

        public ProgressRewardData(int max, string maxReward, int? period, string periodicReward)
        {
            this.max = max;
            this.maxReward = maxReward;
            this.period = period;
            this.periodicReward = periodicReward;
        }
    }


    public class CollectionData
    {
        public string Name;
        public List<CardName> CardNameList;
        public ProgressRewardData Rewards;


        /// <summary>
        /// CardNameList and Rewards are stored by reference, so later changes made through the
        /// caller's list or reward object show up in this collection.
        /// </summary>
        public CollectionData(string Name, List<CardName> CardNameList, ProgressRewardData Rewards)
        {
            this.Name = Name;
            this.CardNameList = CardNameList;
            this.Rewards = Rewards;
        }
    }
}
