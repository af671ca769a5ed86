/*
 * Turns one server mail row plus its parcel strings into display-ready mail data: expiry,
 * deduplicated reward list, first-reward summary and localized title and description. The
 * constructor fixes the expiry, parses the rewards and copies the first reward's fields, and only
 * then calls CheckMailAndSetText, because the text builders read RewardData through
 * MakeDisplayName. MakeDisplayName joins a GetDisplayProductName result for each reward, and that
 * call also raises IsRandomBox as a side effect. So IsRandomBox is only accurate after text
 * building has gone through a template branch that builds a reward name list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Protocol;
using EvtaRel;
using MVTCG.Network;
using Melvezo;
using JetBrains.Annotations;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace ZenviRen.UI
{
    public class MailUIData
    {
        #region Static Field
        /// <summary>
        /// 서버에서 우편 만료일을 30일로 설정했으므로 동일하게 맞춤
        /// </summary>
        private static readonly int MAIL_EXPIRE_DURATION = 30;
        #endregion
        #region Filed
        public long ID { get; private set; }//유니크 아이디
        public SilvervineServerEngine.Timestamp ExpireTime { get; private set; }//만료일
        public string Title { get; private set; }// UI 타이틀
        public string Description { get; private set; }// UI 내용
        /// <summary>
        /// Holds CheckMailAndSetText's result: true only when a title and description were
        /// produced.
        /// </summary>
        public bool IsInMailBox { get; private set; }= false;// 우편함에 들어가는 우편
        /// <summary>
        /// Set only inside GetDisplayProductName, so it stays false for mails whose branch never
        /// builds the reward name list (custom messages and the arena templates).
        /// </summary>
        public bool IsRandomBox { get; private set; }=false;// 랜덤 박스 보상 우편
        
        /// <summary>
        /// Copied from the first parsed reward; all three stay at null/0 when there are no rewards.
        /// </summary>
        public string FirstProductType { get; private set; } = null;// 여러 상품 우편 함일 시 , 첫 번째 상품 이미지 타입: 표기용
        public string FirstProductName { get; private set; } = null;// 여러 상품 우편 함일 시 , 첫 번째 상품 이름 : 표기용
        public int FirstProductCount { get; private set; } = 0;// 여러 상품 우편 함일 시 , 첫 번째 상품 갯수 : 표기용
        public List<MailRewardData> RewardData { get; private set; } = null;

        #endregion
        #region Contructor
        /// <summary>
        /// 검증된 Mail 데이터 이므로 Null체크 없이 해결 (Mail Parser 에서 한번 더 처리)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="parcelDatas"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MailUIData(MailRow row, List<string[]> parcelDatas)
        {
            // ID
            ID = row.RowId;

            // 만료 시간
            var expireDuration = TimeSpan.FromDays(MAIL_EXPIRE_DURATION);
            // Example: a row created at time T without an explicit expire time expires at T plus
            // 30 days.
            var expireTime = row.creationTime + expireDuration;
            // A server-supplied expire time always wins over the computed creation-plus-30-days
            // value.
            if (row.expireTime != null)
            {
                ExpireTime = row.expireTime.Value;
            }
            else
            {
                ExpireTime = expireTime;
            }

            //보상데이터
            var rewardDatas = MailParser.ParseAndDistinct(parcelDatas);
            // Materialized into a list so Count and repeated enumeration in the text builders see
            // one fixed set.
            RewardData = rewardDatas.ToList();
            // 랜덤 박스 첫 째 보상 or 우편함으로 가지 않는 일반 우편 첫 번째 보상 참조
            var firstItem = RewardData.FirstOrDefault();
            if (firstItem != null)
            {
                FirstProductType = firstItem.ProductType;
                FirstProductName = firstItem.ProductName;
                FirstProductCount = firstItem.Count;
            }
            
            // Must run last: the template branches need RewardData and FirstProductName already
            // filled in.
            IsInMailBox  =CheckMailAndSetText(row);
          
        }


        #endregion

        #region Private Method

        /// <summary>
        /// 출력할 우편 텍스트 설정
        /// </summary>
        /// <param name="row"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckMailAndSetText(MailRow row)
        {
            string  templateKey = null;
           
            // Maps each supported template key to a switch case number; the capacity of 7 matches
            // the seven keys added below.
            Dictionary<string, int> templateNameToIndex = new Dictionary<string, int>(7);

            templateNameToIndex.Add("COUPON_REWARD", 0);
            templateNameToIndex.Add("SHOP_ITEM_PURCHASED", 1);
            templateNameToIndex.Add("CHALLENGE_SEASON_REWARD", 2);
            templateNameToIndex.Add("DAILY_SUBSCRIPTION_REWARD", 3);
            templateNameToIndex.Add("LEVEL_UP_SUBSCRIPTION_REWARD", 4);
            templateNameToIndex.Add("CHALLENGE_DAILY_REWARD",5);
            templateNameToIndex.Add("RANKING_PVP_DAILY_REWARD",6);

            // 커스텀 메시지가 있으면 유저 메시지 표시 로직을 따른다.
            if (!string.IsNullOrEmpty(row.customMsg))
            {
                // A custom message takes precedence over templates and is shown even when the mail
                // has no rewards.
                var defaultTitle = DB.LocalizationDataRepository.TranslateText("Text/Mail/Notice");
                // The `??` only replaces a null title, so an empty customMsgTitle is kept as is.
                Title         = row.customMsgTitle ?? defaultTitle;
                Description   = row.customMsg;
                return true;
            }
            
            // Without rewards a template mail gets no text and is reported as not for the mailbox.
            // This check also guarantees MakeDisplayName below never sees an empty list.
            if (RewardData.Count <= 0)
            {
                return false;
            }
            // templateMsg is JSON carrying a TemplateKey and a TemplateArgs dictionary; the
            // branches below read their own arguments from TemplateArgs.
            var templateMsgData = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
            templateKey = templateMsgData.TemplateKey;
            if (string.IsNullOrEmpty(templateKey))
            {
                return false;
            }
            // A key missing from the table falls through to return false, leaving Title and
            // Description null.
            if (templateNameToIndex.TryGetValue(templateKey, out var nameValue))
            {
                switch (nameValue)
                {
                    case 0:
                        {
                            // Coupon mail: the bracketed reward list fills the {0} slot of both
                            // the title and the message format.
                            var name         = MakeDisplayName();
                            var titleText    = DB.LocalizationDataRepository.TranslateText("Text/Mail/CouponMail_Title");
                            var messageText  = DB.LocalizationDataRepository.TranslateText("Text/Mail/CouponMail_Message");
                            Title       = string.Format(titleText, name);
                            Description = string.Format(messageText, name);
                            return true;
                        }
                    case 1:
                        {
                            var  shopTemplateMsg = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                            var itemName     = shopTemplateMsg.TemplateArgs["itemName"].ToString();
                            // itemName is a shop item key; its localized display name becomes the
                            // title argument and, for multi-reward mails, the first message
                            // argument.
                            var itemText     = DB.LocalizationDataRepository.TranslateText(DB.ShopItemDataRepository.Get(itemName)!.DisplayNameKey);
                            var titleText    = DB.LocalizationDataRepository.TranslateText("Text/Mail/ShopMail_Title");
                            var displayName  = MakeDisplayName();

                            Title = string.Format(titleText, itemText);
                            // A single reward that is a plain currency uses the short message,
                            // which takes only the reward list. Any other case names the purchased
                            // item as well.
                            if (RewardData.Count == 1 && EvtaRel.EnumImpl<MoneyType>.HasValue(FirstProductName))//보상이 기존에 유저 재화인 경우 처리
                            {
                                var messageText = DB.LocalizationDataRepository.TranslateText("Text/Mail/ShopMail_Message_Single");
                               Description = string.Format(messageText, displayName);
                            }
                            else
                            {
                                var messageText = DB.LocalizationDataRepository.TranslateText("Text/Mail/ShopMail_Message");
                                Description = string.Format(messageText, itemText, displayName);
                            }
                                
                            return true;
                        }
                    case 2:
                        {
                            var  challengeTemplateMsg = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                            // rankingName selects the user's stored challenge season record, and
                            // its finalRank is shown in the message.
                            var mailConditionKey     = challengeTemplateMsg.TemplateArgs [ "rankingName" ].ToString();

                            var serverData = GameSystem.FindModule<ServerDataModule>();
                            var result = serverData.User.ChallengeSeasonRecord.ReadByKey(mailConditionKey);
                            string rank        = result.finalRank.ToString();
                            var displayName  = MakeDisplayName();

                            var messageText  = DB.LocalizationDataRepository.TranslateText("Text/Mail/ChallengeMail_Message");
                            Title       = DB.LocalizationDataRepository.TranslateText("Text/Mail/ChallengeMail_Title");
                            Description = string.Format(messageText, rank, displayName);
                            return true;
                        }
                    case 3:
                        {
                            // Subscription mail: the reward list is formatted into the monthly
                            // package text, and the title comes from a fixed localization key.
                            var  monthName           = MakeDisplayName();
                            var subscriptionName= DB.LocalizationDataRepository.TranslateText("Text/Mail/MonthlyPackage");
                            Title            = DB.LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/37BC4F99");
                            this.Description = string.Format(subscriptionName, monthName);
                            return true;
                        }
                    case 4:
                        {
                            var  levelUpTemplateMsg = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                                Dictionary<string, object> levelUpArgs   = levelUpTemplateMsg.TemplateArgs;
                            var subscriptionKey = levelUpArgs [ "subscriptionKey" ].ToString();
                            var level           = levelUpArgs [ "level" ].ToString();

                            // The title comes from the first Package-shop item whose product list
                            // contains subscriptionKey. If none matches, Title stays null but the
                            // method still returns true.
                            var packages = DB.ShopItemDataRepository.Data.Values.Where(x => x.ShopName == ShopType.Package);
                            foreach (var package in packages)
                            {
                                if (package.ProductDatas.Exists(x => x.Name == subscriptionKey))
                                {
                                    Title = DB.LocalizationDataRepository.TranslateText(package.DisplayNameKey);
                                    break;
                                }
                            }

                            var name            = MakeDisplayName();
                            var messageText     = DB.LocalizationDataRepository.TranslateText("Text/Mail/LevelUpPacahge");
                            
                            // level fills {0} and the reward list fills {1} of the level-up
                            // message.
                            this.Description = string.Format(messageText,level, name);
                            return true;
                        }
                    case 5:
                    {
                            var  advancedArenaTemplateMsg = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                            Dictionary<string, object> advancedArenaArgs   = advancedArenaTemplateMsg.TemplateArgs;
                            // tier is a key into the advanced arena tier table, whose DisplayName
                            // is formatted into the detail text.
                            var  arenaTierKey  = advancedArenaArgs [ "tier" ].ToString();
                            var  arenaTierData= DB.AdvancedArenaDataRepository.GetTierData(arenaTierKey);
                            this.Title           = DB.LocalizationDataRepository.TranslateText("Text/DailyReward/Challenge");
                            var detailText            = DB.LocalizationDataRepository.TranslateText("Text/DailyReward/Challenge/Detail");
                         
                            this.Description = string.Format(detailText, arenaTierData.DisplayName);
                            return true;
                    }
                    case 6:
                    {
                            var  competitiveArenaTemplateMsg = JsonConvert.DeserializeObject<MailTemplateMsg>(row.templateMsg);
                            Dictionary<string, object> competitiveArenaArgs   = competitiveArenaTemplateMsg.TemplateArgs;
                            // Same flow as the previous case, but the tier key is looked up with
                            // Find in the competitive arena table.
                            var  arenaTierKey  = competitiveArenaArgs [ "tier" ].ToString();
                            var  arenaTierData= DB.CompetitiveArenaDataRepository.Find(arenaTierKey);
                            this.Title           = DB.LocalizationDataRepository.TranslateText("Text/DailyReward/CompetitiveArena");
                            var detailText            = DB.LocalizationDataRepository.TranslateText("Text/DailyReward/CompetitiveArena/Detail");
                         
                            this.Description = string.Format(detailText, arenaTierData.DisplayName);
                            return true;
                    }
                    default:
                        // Unreachable with the current table, since every mapped index 0 to 6 has
                        // its own case.
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 상품 Key 를 상품 이름으로 변경 
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDisplayProductName(MailRewardData rewardData)
        {
            // Despite the local names, productName holds the reward's type and productValue holds
            // its key.
            var productName = rewardData.ProductType;
            var productValue = rewardData.ProductName;
            var count = rewardData.Count;
            switch (productName)
            {
                // Cards and leaders both resolve through the card table and show the card's
                // current alias text.
                case nameof(ProductType.Card):
                case nameof(ProductType.Leader):
                    var leaderData = DB.CardDataRepository.GetCardData(productValue);
                    return  DB.LocalizationDataRepository.TranslateText(leaderData.currentAliasKey);
                case nameof(ProductType.Deck):
                    var deck = DB.InitialDeckDataRepository.Get(productValue);
                    if (deck != null)
                    {
                        return DB.LocalizationDataRepository.TranslateText(deck.DisplayNameKey);
                    }
                    // A deck key not found in the table breaks out to the currency check and
                    // raw-key fallback below.
                    break;
                case nameof(ProductType.RandomBox):
                    // Marks the mail as a random box reward as soon as any RandomBox reward is
                    // named, even if its data lookup then fails.
                    IsRandomBox = true;
                    var randomData = DB.RandomBoxDataRepository.GetRandomBoxData(productValue);
                    if (randomData != null)
                    {
                        // Random boxes show a count suffix. Example: a box whose name translates
                        // to "Box" with Count 2 gives "Boxx2".
                        return DB.LocalizationDataRepository.TranslateText( randomData.DisplayNameKey) + "x" + count;
                    }
                    break;
                case nameof(ProductType.CardPack):
                case nameof(ProductType.Subscription):
                case nameof(ProductType.Package):
                   // Card packs, subscriptions and packages all share the shop item table for
                   // their display names.
                   var shopItem = DB.ShopItemDataRepository.Get(productValue);
                   if (shopItem != null)
                   {
                       return DB.LocalizationDataRepository.TranslateText(shopItem.DisplayNameKey);
                   }
                    break;
            }

            // 기존 MoneyType 제거 후 몬스터 재화 추가 처리(열거형에 등록 시 자동 연동)
            if (EvtaRel.EnumImpl<EvtaRel.MoneyType>.HasValue(productValue))
            {
                // Any key that is a MoneyType member is localized as Text/Reward/<key>. For
                // example, key "Coin" with Count 3 gives the translation of "Text/Reward/Coin"
                // followed by "x3".
                var text = string.Format("Text/Reward/{0}", productValue);
                return DB.LocalizationDataRepository.TranslateText(text) + "x" + count;
            }
            // Unknown types with no currency match fall back to the raw product key.
            return productValue;
        }
        
        /// <summary>
        /// 상품 이름 설정
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string MakeDisplayName()
        {
            // One display name is built per reward, in RewardData order.
            var displayName = RewardData.Select(x => GetDisplayProductName(x));
            // Each name gets a trailing ", " so that concatenation yields a comma-separated list.
            var nameArray = displayName.Select(x => x + ", ").ToArray();
            var lastIndex = nameArray.Length - 1;
            // Removes the separator from the last entry by keeping the text before its first
            // comma. Example: ["A, ", "B, "] becomes ["A, ", "B"].
            nameArray[lastIndex] = nameArray[lastIndex].Split(',').First();//마지막 인덱스만 split 하여 호재 문자열 처리
            // Continuing the example, the result is "[ A, B ]"; with a single reward "A" it is "[
            // A ]".
            string displayText=  "[ " + String.Concat(nameArray) + " ]";
            return displayText;
        }
        #endregion
    }
}
