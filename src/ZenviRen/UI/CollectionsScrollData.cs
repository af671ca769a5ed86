/*
 * Holds what one collection entry in a scrolling list shows (its type, name, text keys, card
 * lists, progress reward and reward image) as an IScrollItemData, through plain get/set properties
 * with no checks, so unset fields keep their defaults of false or null.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;
using EvtaRel.Data;
using CardData = EvtaRel.Data.CardData;

namespace ZenviRen.UI
{
    public class CollectionsScrollData : IScrollItemData
    {
        bool toggle;
        public bool Toggle
        {
            get { return toggle; }
            set { toggle = value; }
        }

        CollectionType type;
        public CollectionType Type
        {
            get { return type; }
            set { type = value; }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        string displayNameKey;
        public string DisplayNameKey
        {
            get { return displayNameKey; }
            set { displayNameKey = value; }
        }

        string teamDescriptionKey;
        public string TeamDescriptionKey
        {
            get { return teamDescriptionKey; }
            set { teamDescriptionKey = value; }
        }

        /// <summary>
        /// The setter stores the caller's list itself, so later changes to that list show through
        /// CardDataList.
        /// </summary>
        List<CardData> cards;
        public List<CardData> CardDataList
        {
            get { return cards; }
            set { cards = value; }
        }

        /// <summary>
        /// Holds card names as strings; nothing here keeps this list, HaveCardNameList and
        /// CardDataList in step.
        /// </summary>
        List<string> findCards;
        public List<string> FindCardNameList
        {
            get { return findCards; }
            set { findCards = value; }
        }

        List<string> haveCards;
        public List<string> HaveCardNameList
        {
            get { return haveCards; }
            set { haveCards = value; }
        }

        /// <summary>
        /// Stays null until assigned, so readers must allow for no reward.
        /// </summary>
        ProgressRewardData rewards;
        public ProgressRewardData Rewards
        {
            get { return rewards; }
            set { rewards = value; }
        }

        string rewardImage;
        public string RewardImage
        {
            get { return rewardImage; }
            set { rewardImage = value; }
        }
    }
}
