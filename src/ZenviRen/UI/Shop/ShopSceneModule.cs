/*
 * Drives the shop screen by turning shop data from ShopModule into UI group messages for ShopUI,
 * and by handling buy, reset, refresh and indicator messages. Initialize reads every shop through
 * ShopModule.ReadAll and then builds each shop group with InitShopGroup, which trims, filters and
 * captions a group's items before adding or updating it in the UI. Purchases and resets go back to
 * ShopModule and rebuild the affected groups from its callbacks. Two pieces of state are shared
 * between handlers: the special-offer name set, which each ReadAll result replaces, and the
 * CardPack_10 item list that the pack-pairing query reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using MVTCG.Network;
using SilvervineServerEngine;


namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class ShopSceneModule : Module
    {
        /// <summary>
        /// Message whose handler runs Initialize with ShopType as the category to scroll to,
        /// without the scene-transition finish step.
        /// </summary>
        public class InitShopScene : MessageBase
        {
            public string ShopType;
        }

        /// <summary>
        /// Message that rebuilds one group in place through InitShopGroup with isUpdate true, so an
        /// UpdateShopGroup message is sent instead of AddShopGroup.
        /// </summary>
        public class RefreshGroup : MessageBase
        {
            public string ShopType { get; set; }
        }

        /// <summary>
        /// Query answered by OnQuery: it returns true while the named shop's start date still
        /// matches the current shop day, and false after it has reset the whole shop.
        /// </summary>
        public class RefreshQuery : QueryBase
        {
            public string ShopName { get; private set; }

            public RefreshQuery(string shopName)
            {
                ShopName = shopName;
            }
        }

        /// <summary>
        /// Query that looks up the CardPack_10 item whose name contains ItemName without being
        /// equal to it, and puts the match in OtherShopItem.
        /// </summary>
        public class CardPck10ShopItemQuery : QueryBase
        {
            public string ItemName { get; private set; }
            public ShopItemUIData OtherShopItem;
            public CardPck10ShopItemQuery(string itemName)
            {
                ItemName = itemName;
            }
        }

        [SceneObject("Root/ShopCamera")]
        public readonly Camera Camera;

        [SceneObject("ShopUI_V2")]
        private ShopUI shopUI;

        private ShopModule shopModule;
        private CardModule cardModule;

        #region Simple Refresh Datas

        /// <summary>
        /// Names of the special offers from the latest ShopModule.ReadAll result; only items whose
        /// names are in this set can appear in the SpecialOffer group.
        /// </summary>
        private HashSet<string> specialOfferItems = new HashSet<string>();

        /// <summary>
        /// Item list of the last CardPack_10 group built by InitShopGroup; it stays null until that
        /// group has been built, and the CardPck10ShopItemQuery handler returns false until then.
        /// </summary>
        private List<ShopItemUIData> cardPack10Shop_ItemList;

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            shopModule = GameSystem.FindModule<ShopModule>();
            cardModule = GameSystem.FindModule<CardModule>();

            // On mobile platforms a billing restore request is sent first, before the shop is
            // shown.
            if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
            {
                new ToyModule.BillingRetoreRequest().Dispatch();
            }
            var enterShopPoint = new ToyModule.CreateTapjoyPlacement();
            enterShopPoint.placementID = "EnterStore";

            enterShopPoint.Dispatch();

            // shopUI.Init runs before InitIndicator, because UpdateMailIndicator reads
            // shopUI.MailButton.
            shopUI.Init();

            InitIndicator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(string initType, bool isSwitchScene = false)
        {
            // Finishes a manual scene transition when one is pending; it runs on every exit from
            // the ReadAll success callback and is also passed to ReadAll as its second callback.
            Action complete = () =>
            {
                if (isSwitchScene)
                {
                    new SceneTransition.ManualWaitFinish().Dispatch();
                }
            };

            shopModule.ReadAll
            (
                result =>
                {
                    // The special-offer set is replaced before any group is built, because the
                    // SpecialOffer case of InitShopGroup filters against it.
                    this.SetSpecialOfferItems(result);
                    var tutorialModule = GameSystem.FindModule<TutorialModule>();
                    var playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
                    if (tutorialModule != null && playerPrefs != null)
                    {
                        var hasDoneTutorial = playerPrefs.GetBool(TutorialConstants.SHOP_COMPLETE_PREF);
                        var isClearedSillyTutorial = TutorialDataRepository.Cleared(TutorialConstants.CLEAR_SHOPTUTORIAL_HARDCODED);
                        // The tutorial shop is used only when neither the stored preference nor
                        // the cleared-tutorial record marks it as done, and only when the
                        // prerequisite query is answered and reports Completed.
                        if (!hasDoneTutorial && !isClearedSillyTutorial)
                        {
                            var message = new TutorialModule.AskPrerequisiteTutorialCompleted()
                            {
                                Key = TutorialConstants.CLEAR_SHOPTUTORIAL_HARDCODED
                            };
                            if (message.Query() && message.Completed)
                            {
                                // In the tutorial path only the Tutorial group is built, and the
                                // method returns early, so banners, normal groups, billing
                                // products, seen cards, the category move and the
                                // DisableInputBlock message are all skipped.
                                this.InitShopGroup(ShopType.Tutorial, false);
                                complete();
                                return;
                            }
                        }
                    }

                    var seasonalModule = GameSystem.FindModule<SeasonalControlModule>();
                    string prefabPath = seasonalModule.GetPrefabPath("ShopMenuBanner");
                    if (prefabPath.IsNullOrEmpty() == false)
                    {
                        new ShopUI.AddBannerGroup {
                            BannerPath = prefabPath
                        }.Dispatch();
                    }

                    if ((FeatureMatrix.ActionType)Melvezo.FeatureMatrix.Get("DevOnlyShop") == FeatureMatrix.ActionType.ENABLE)
                    {
                        // The DevOnly group is added to the UI only when the feature flag is
                        // ENABLE, and its items are not collected into itemList.
                        InitShopGroup(ShopType.DevOnly, false);
                    }

                    // Groups are built as new UI groups in this fixed sequence, and the items each
                    // returns are gathered for the billing and seen-card steps below. A group with
                    // no items, or one that InitShopGroup holds back, still adds whatever items it
                    // returns.
                    List<ShopItemUIData> itemList = new List<ShopItemUIData>();
                    itemList.AddRange(InitShopGroup(ShopType.NewArrivals, false));
                    itemList.AddRange(InitShopGroup(ShopType.SpecialOffer, false));
                    itemList.AddRange(InitShopGroup(ShopType.PremiumCardDeal, false));
                    itemList.AddRange(InitShopGroup(ShopType.SpecialCardDeal, false));
                    itemList.AddRange(InitShopGroup(ShopType.NewSpecialOffer, false));
                    itemList.AddRange(InitShopGroup(ShopType.Package, false));
                    itemList.AddRange(InitShopGroup(ShopType.MonthlyPackage, false));
                    itemList.AddRange(InitShopGroup(ShopType.DailyOffer, false));
                    itemList.AddRange(InitShopGroup(ShopType.CardPack, false));
                    itemList.AddRange(InitShopGroup(ShopType.CardPack_10, false));
                    itemList.AddRange(InitShopGroup(ShopType.GemRecharge, false));
                    itemList.AddRange(InitShopGroup(ShopType.GoldRecharge, false));
                    itemList.AddRange(InitShopGroup(ShopType.SpecialOps, false));
                    itemList.AddRange(InitShopGroup(ShopType.Arena, false));
                    itemList.AddRange(InitShopGroup(ShopType.Trial, false));
                    itemList.AddRange(InitShopGroup(ShopType.RChallenge, false));

                    complete();
                    new ShopUI.DisableInputBlock().Dispatch();

                    // Only items that carry a store product id need native billing product data,
                    // and that request is made only on Android or iOS when at least one such item
                    // exists.
                    var productList = itemList.FindAll(x=>!x.ShopItemData.ToyProductId.IsNullOrEmpty());
                    if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
                    {
                        if(productList.Any() == true)
                        {
                            new ToyModule.BillingRequestProducts()
                            {
                                RequestProducts = productList
                            }
                            .Dispatch();
                        }
                    }
                    // Each item's parcelInput.Data holds entries indexed by position. An entry
                    // whose first element is "card" adds its second element to the list of card
                    // ids that are marked as seen.
                    var cardIDListOnShopItems = itemList.Select(x => x.ShopItem.parcelInput.Data);
                    List<string> cardIDList = new List<string>();
                    foreach (var cardIDListOnShopItem in cardIDListOnShopItems)
                    {
                        foreach (var ID in cardIDListOnShopItem)
                        {
                            if(ID[0] == "card")
                            {
                                cardIDList.Add(ID[1]);
                            }
                        }
                    }

                    if(cardIDList.Any() == true)
                    {
                        cardModule.AddSeenCard(cardIDList);
                    }

                    // A non-empty initType scrolls the UI to that category after a 0.1 second
                    // delay, which is given so the groups built above are in place first.
                    if (initType.IsNullOrEmpty() == false)
                    {
                        Chore.Execute(MoveToCategoryChore(initType, 0.1f));
                    }
                },
                complete
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(InitShopScene msg)
        {
            Initialize(msg.ShopType, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(RefreshGroup msg)
        {
            // Rebuilds the group in place; this does not reread shop data from ShopModule first.
            string shopType = msg.ShopType;
            InitShopGroup(shopType, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnBuyShopItem(ShopMessage.BuyShopItem msg)
        {
            // Input stays blocked while the purchase runs; the failure callback below unblocks it,
            // but the success path in this method does not.
            new ShopUI.EnableInputBlock().Dispatch();

            var shopItemData = msg.ShopItemUIData.ShopItemData;
            // isTimeBonus is true only for a TimeBonus-selling item whose UI data is not currently
            // in its TimeBonus state, and this flag is passed to ShopModule.Buy.
            bool isTimeBonus = shopItemData.SellingType == SellingType.TimeBonus && msg.ShopItemUIData.TimeBonus == false;
            shopModule.Buy
            (
                shopItemData.Name,
                isTimeBonus,
                () =>
                {
                    // After a purchase, shop data is read again so the special-offer set is up to
                    // date before CompleteBuyShopItem is sent from the read callback.
                    shopModule.ReadAll(
                        (result) => {
                            SetSpecialOfferItems(result);
                            new ShopMessage.CompleteBuyShopItem { ShopItemData = shopItemData }.Dispatch();
                        }
                    );

                    SoundModule.PlayUISound(UISound.Buy);

                    // Only these two item names get the extra handling: the indicator is hidden,
                    // the UI data is refreshed, and a reminder push is scheduled when the item is
                    // time-bonus and more than one purchase is still available.
                    switch (shopItemData.Name)
                    {
                        case "G2_Single": 
                        {
                            msg.ShopItemUIData.ShowIndicator = false;
                            msg.ShopItemUIData.Invoke();
                            if (msg.ShopItemUIData.TimeBonus && msg.ShopItemUIData.ShopItem.availableCount > 1)
                            {
                                var timerMessage = new ToyModule.ToyLocalPush();
                                timerMessage.localPushType = ToyModule.LocalPushType.SingleCardPackRequest;
                                timerMessage.pushMsg = LocalizationDataRepository.TranslateText("Text/Push/SingleCardPackRequest");
                                // The single card pack reminder is set to 1 hour and 0 minutes.
                                timerMessage.hour = 1;
                                timerMessage.min = (0);
                                timerMessage.Dispatch();
                            }
                            new ReddotMessage.UpdateShopCall().Dispatch();
                            break; 
                        }
                        case "Gold_200": 
                        {
                            msg.ShopItemUIData.ShowIndicator = false;
                            msg.ShopItemUIData.Invoke();
                            if (msg.ShopItemUIData.TimeBonus && msg.ShopItemUIData.ShopItem.availableCount > 1)
                            {
                                var timerMessage = new ToyModule.ToyLocalPush();
                                timerMessage.localPushType = ToyModule.LocalPushType.Free200GoldRequest;
                                timerMessage.pushMsg = LocalizationDataRepository.TranslateText("Text/Push/FreegoldRequest");
                                // The free gold reminder is set to 2 hours; no minute value is
                                // assigned here.
                                timerMessage.hour = 2;
                                timerMessage.Dispatch();
                            }
                            new ReddotMessage.UpdateShopCall().Dispatch();
                            break;
                        }
                    }

                    // Presentation callbacks are optional on the message, so each one is checked
                    // for null before it is called.
                    if(msg.OnSuccessPresentation != null)
                    { 
                        msg.OnSuccessPresentation();
                    }
                },
                () =>
                {
                    if(msg.OnFailPresentation != null)
                    {
                        msg.OnFailPresentation();
                    }
                    UnityEngine.Debug.Log("Buy Fail");
                    SoundModule.PlayUISound(UISound.Cancel);
                    new ShopUI.DisableInputBlock().Dispatch();
                }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnResetShopItem(ShopMessage.ResetShopItem msg)
        {
            string shopType = msg.ShopName;
            // The shop is refreshed on the server side first, and its group is rebuilt in place
            // only from the completion callback, so the UI shows the refreshed items.
            shopModule.Refresh(shopType,
                () => {
                    InitShopGroup(shopType, true);
                }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnResetShopItem(ShopMessage.SpecialCardDealReset msg)
        {
            string shopType = msg.ShopName;
            shopModule.Refresh(shopType,
                () => {
                    InitShopGroup(shopType, true);
                    // A reset of another shop also rebuilds the SpecialCardDeal group. The check
                    // skips the second rebuild when the reset shop is SpecialCardDeal itself.
                    if(shopType != ShopType.SpecialCardDeal)
                    {
                        InitShopGroup(ShopType.SpecialCardDeal, true);
                    }
                }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool Handler(CardPck10ShopItemQuery msg)
        {
            if (cardPack10Shop_ItemList == null)
            {
                return false;
            }
            // Finds the first other CardPack_10 item whose name contains the query name, for
            // example a query for "PackA" matching "PackA_Plus" but not "PackA" itself. It returns
            // whether a match was found.
            msg.OtherShopItem = cardPack10Shop_ItemList.Find(item => item.ShopItemData.Name != msg.ItemName && item.ShopItemData.Name.Contains(msg.ItemName));
            return msg.OtherShopItem != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecialOfferItems(List<string> items)
        {
            // The set is cleared before the new names are added, so names missing from the latest
            // result drop out of SpecialOffer filtering.
            specialOfferItems.Clear();
            specialOfferItems.AddRange(items);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnShowRandomBoxProbability(ShopMessage.ShowShopRandomBoxProbability msg)
        {
            string probabilityText = LocalizationDataRepository.TranslateText(msg.RandomBoxData.ProbabilityTextKey);

            // When the probability text translates to an empty string, no dialogue is opened.
            if (probabilityText.Length <= 0)
                return;

            string nameText = LocalizationDataRepository.TranslateText(msg.RandomBoxData.DisplayNameKey);

            // The dialogue body is the translated box name, a newline, and then the probability
            // text.
            string text = nameText + "\n" + probabilityText;

            new ModalModule.OpenDialogueMessage()
            {
                Description = text,
                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                Color = FrameColor.GrayBlue
            }
            .Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool OnQuery(RefreshQuery qry)
        {
            // The shop row's start date is compared with today's shop day, which is worked out
            // from the current UTC time and the account's timezone offset through the BorderShop
            // epoch date.
            var row = shopModule.GetShop(qry.ShopName);
            var remoteTime = row.startDate;
            var serverDataModule = GameSystem.FindModule<ServerDataModule>();
            var userOffset = serverDataModule.User.Account.TryRead().timezoneOffset;
            Timestamp nowtimestamp = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);

            EpochDate<EpochDateBorder.BorderShop> now = EpochDate<EpochDateBorder.BorderShop>.FromTimestamp(nowtimestamp, userOffset);
            // When the dates differ, the shop has rolled over to a new day: a notice is shown,
            // every group is cleared, and the shop is built again without a target category and
            // without the scene-transition step.
            if (remoteTime != now)
            {
                var message = new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Shop/DailyRefresh"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    Color = FrameColor.GrayBlue
                };
                message.Dispatch();

                new ShopUI.ClearShopGroup().Dispatch();
                Initialize(null);

                // Returning false tells the caller that the shop it asked about was stale and has
                // been rebuilt.
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateTapjoyPlacement(string currentShopName)
        {
            string placementId = "";

            // Maps a shop name to a Tapjoy placement id. Names not listed here leave the id empty,
            // and no placement is created.
            switch(currentShopName)
            {
                case "Cash":
                    placementId = "EnterRecharge";
                break;

                case "Gem":
                    placementId = "EnterStore_Gem";
                break;

                case "Gold":
                    placementId = "EnterStore_Gold";
                break;

                case "Special":
                    placementId = "EnterStore_Special";
                break;

                case "SpecialMission":
                    placementId = "EnterStore_point1";
                    break;

                case "Operation":
                    placementId = "EnterStore_point2";
                    break;
            }

            if(placementId.IsNullOrEmpty() == false)
            {
                var enterShopPoint = new ToyModule.CreateTapjoyPlacement();
                enterShopPoint.placementID = placementId;

                enterShopPoint.Dispatch();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ShopItemUIData> InitShopGroup(string shopType, bool isUpdate)
        {
            // isUpdate picks the message kind: UpdateShopGroup replaces an existing UI group, and
            // AddShopGroup creates a new one. Both carry the items ShopModule gives for the shop
            // type.
            ShopUI.ShopGroupMessage message;
            if (isUpdate)
            {
                message = new ShopUI.UpdateShopGroup
                {
                    ShopType = shopType,
                    DataList = shopModule.GetShopItems(shopType),
                };
            }
            else
            {
                message = new ShopUI.AddShopGroup
                {
                    ShopType = shopType,
                    DataList = shopModule.GetShopItems(shopType)
                };
            }

            // A group with no items is never dispatched; its empty list is returned as it is.
            if(message.DataList.Count > 0)
            {
                // When this is set to true, the group is held back from dispatch but its items are
                // still returned to the caller.
                bool defaultPriority = false;

                switch(shopType)
                {
                    // These types are dispatched with their items unchanged and with no comment or
                    // refresh data.
                    case "GemRecharge": 
                    case "GoldRecharge":
                    case "DevOnly":
                    case "Tutorial":
                    case "NewArrivals":
                        {
                            break;
                        }

                    case "DailyOffer": 
                        {
                            var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                            var level = serverDataModule.User.LevelAndExp.TryRead().level;
                            // Caps the daily offers by player level. For example, level 9 with 10
                            // items shows 4, level 12 with 10 items shows 6, and level 20 with 10
                            // items shows 8. A list shorter than its cap is left unchanged, such
                            // as level 12 with 5 items, which shows all 5.
                            if(level <= 9 && message.DataList.Count >= 4)
                            {
                                message.DataList = message.DataList.Take(4).ToList();
                            }
                            else if(level <= 14 && message.DataList.Count >= 6)
                            {
                                message.DataList = message.DataList.Take(6).ToList();
                            }
                            else if(message.DataList.Count >= 8)
                            {
                                message.DataList = message.DataList.Take(8).ToList();
                            }
                            message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/DailyOffer/AC3112B1");
                            // Daily offers carry refresh data marked as not user-refreshable,
                            // unlike the SpecialOps, Challenge, RChallenge and Arena groups below.
                            message.Refresh = new ShopItemGroup.RefreshData
                            {
                                Row = shopModule.GetShop(shopType),
                                Data = ShopDataRepository.Find(shopType),
                                IsUserRefresh = false
                            };
                        }
                        break;

                    case "CardPack": 
                        {
                            message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/CardPack/2F504754");
                            break;
                        }
                    case "CardPack_10": 
                    {
                        // The list is kept for CardPck10ShopItemQuery. The group itself is never
                        // dispatched from here, because defaultPriority is set to true.
                        this.cardPack10Shop_ItemList = message.DataList; 
                        defaultPriority = true;
                        break;
                    }

                    case "SpecialCardDeal": 
                        {
                            message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/SpecialCardDeal");
                            break;
                        }

                    case "PremiumCardDeal": 
                    case "Package": 
                    {
                        // The comment key is built from the shop type, for example
                        // "Text/Shop/PackageDesc" for Package.
                        message.Comment = LocalizationDataRepository.TranslateText($"Text/Shop/{shopType}Desc");
                            break;
                        }

                    case "NewSpecialOffer":
                    {
                        // The first item with a real end date, one that is not DateTime.MaxValue,
                        // supplies the period shown in the comment. When every item is open-ended,
                        // a fixed description is used instead.
                        var item = message.DataList.Find(data => data.ShopItemData.EndDate != DateTime.MaxValue);
                        if (item != null)
                        {
                            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(item.ShopItemData.StartDate);
                            DateTime end = TimeZone.CurrentTimeZone.ToLocalTime(item.ShopItemData.EndDate);
                            string startEndText = LocalizationDataRepository.TranslateText("Text/Shop/NewSpecialOfferDesc_BlackFriday");
                            // Ten values fill the format string: the year, month, day, hour and
                            // zero-padded minute of the start, then of the end, so 9:05 gives hour
                            // 9 and minutes "05".
                            message.Comment = string.Format(startEndText, start.Year, start.Month, start.Day, start.Hour, start.Minute.ToString("00"), end.Year, end.Month, end.Day, end.Hour, end.Minute.ToString("00"));
                        }
                        else
                        {
                            message.Comment = LocalizationDataRepository.TranslateText("Text/Shop/NewSpecialOfferDesc");
                        }
                        break;
                    }

                    case "MonthlyPackage":
                    {
                        // The count of days defaults to 28. It is replaced only when the
                        // "28DaysBundle" item has a subscription product with daily subscription
                        // data.
                        int days = 28;

                        var subscription = message.DataList.Find(data => data.ShopItemData.Name == "28DaysBundle");
                        if (subscription != null)
                        {
                            var productSubscription = subscription.ShopItemData.GetProductData(ProductType.Subscription);
                            if (productSubscription != null)
                            {
                                var subscriptionName = productSubscription.Name;

                                var dailySubscriptionData = SubscriptionDataRepository.GetDailySubscriptionData(subscriptionName);
                                if(dailySubscriptionData != null)
                                {
                                    days = dailySubscriptionData.Days;
                                }
                            }
                        }
                        string monthlyPackageText = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/MonthlyPackage/C585B71E");
                        message.Comment = string.Format(monthlyPackageText, days);
                        break;
                    }

                    case "SpecialOffer": 
                    {
                        // The SpecialOffer group is never dispatched here, because defaultPriority
                        // is true; only the filtered list is returned to the caller.
                        defaultPriority = true;
                        message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/SpecialOffer/36836383");

                        // Only offers named in the latest ReadAll result are kept. When more than
                        // one remains, a single one is picked at random by sorting on random keys
                        // and taking the first.
                        message.DataList = message.DataList.FindAll(x => this.specialOfferItems.Contains(x.ShopItemData.Name));
                        if (message.DataList.Count > 1)
                        {
                            var rng = RandomEx.Random;
                            message.DataList = message.DataList.OrderBy(x => rng.Next()).Take(1).ToList();
                        }
                        break;
                    }

                    case "SpecialOps":
                    {
                        message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/Refresh/363AD55F");
                        message.Refresh = new ShopItemGroup.RefreshData
                        {
                            Row = shopModule.GetShop(shopType),
                            Data = ShopDataRepository.Find(shopType),
                            IsUserRefresh = true,
                        };
                        // When the unlock query is answered, the group is held back while the
                        // special mission content is not yet available. If the query is not
                        // answered, the group is dispatched.
                        var query = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.SpecialMission, false);
                        if (query.Query())
                        {
                            defaultPriority = !query.IsAvailable;
                        }
                        // DataList has at least one entry here because of the count check above,
                        // and the group's cost type is taken from that first item.
                        message.CostType = message.DataList[0].ShopItemData.ShopPriceType;
                        break;
                    }

                    case "Challenge":
                    {
                        message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/Refresh/363AD55F");
                        message.Refresh = new ShopItemGroup.RefreshData
                        {
                            Row = shopModule.GetShop(shopType),
                            Data = ShopDataRepository.Find(shopType),
                            IsUserRefresh = true,
                        };
                        // Same refresh pattern as SpecialOps, but the group is gated on the
                        // Operation state.
                        var query = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.Operation, false);
                        if (query.Query())
                        {
                            defaultPriority = !query.IsAvailable;
                        }
                        message.CostType = message.DataList[0].ShopItemData.ShopPriceType;
                        break;
                    }

                    case "RChallenge":
                        {
                            message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/Refresh/363AD55F");
                            message.Refresh = new ShopItemGroup.RefreshData
                            {
                                Row = shopModule.GetShop(shopType),
                                Data = ShopDataRepository.Find(shopType),
                                IsUserRefresh = true,
                            };
                            // Same refresh pattern, but the group is gated on the ArenaPreparation
                            // state.
                            var query = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.ArenaPreparation, false);
                            if (query.Query())
                            {
                                defaultPriority = !query.IsAvailable;
                            }
                            message.CostType = message.DataList[0].ShopItemData.ShopPriceType;
                            break;
                        }

                    case "Arena":
                        {
                            message.Comment = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/ShopComment/Refresh/363AD55F");
                            message.Refresh = new ShopItemGroup.RefreshData
                            {
                                Row = shopModule.GetShop(shopType),
                                Data = ShopDataRepository.Find(shopType),
                                IsUserRefresh = true,
                            };
                            // Same refresh pattern, but the group is gated on the RankStandby
                            // state.
                            var query = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.RankStandby, false);
                            if (query.Query())
                            {
                                defaultPriority = !query.IsAvailable;
                            }
                            message.CostType = message.DataList[0].ShopItemData.ShopPriceType;
                            break;
                        }
                    default: 
                        // An unknown shop type logs an error and returns a new empty list without
                        // dispatching anything, even when ShopModule had items for it.
                        Trace.Error("InitShopGroup() - INVALID_SHOP_TYPE");
                        return new List<ShopItemUIData>();
                }
                if(defaultPriority == false)
                {
                    message.Dispatch();
                }
                
            }

            // The possibly trimmed or filtered list is returned whether or not the group was
            // dispatched.
            return message.DataList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator MoveToCategoryChore(string shopType, float delay = 0f)
        {
            // A delay below 0.01 seconds waits only for the next fixed update; any longer delay
            // waits for that many seconds before the UI is moved.
            if(delay < 0.01f)
            {
                yield return WaitFor.FixedUpdate();
            }
            else
            {
                yield return WaitFor.Seconds(delay);
            }

            new ShopUI.MoveToCategory { 
                ShopType = shopType 
            }.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ReddotMessage.UpdateMissionMenuIndicatorMessage msg)
        {
            // Of the indicator updates, only the Mail type is handled by this module.
            if(msg.Type == IndicatorData.Mail)
            {
                UpdateMailIndicator();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(UnlockMessage.UnlockChangedCall msg)
        {
            // Any unlock change re-evaluates every indicator this module drives.
            InitIndicator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitIndicator()
        {
            UpdateMailIndicator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMailIndicator()
        {
            // The mail button is optional in the UI, and when it is null nothing is updated.
            if(shopUI.MailButton != null)
            {
                var indicator = GameSystem.FindModule<ReddotIndicatorModule>();

                var button = shopUI.MailButton;
                var contentType = IndicatorData.Mail;

                // The button's state selector shows the new mark when the indicator module reports
                // mail content, and hides it otherwise.
                if (indicator.GetContentStatus(contentType) == true)
                {
                    button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_ON);
                }
                else
                {
                    button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_OFF);
                }
            }
        }
    }
}
