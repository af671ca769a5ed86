/*
 * Shows one shop tile for a card deal that resets daily, with a button that pays to reroll it.
 * SetData reads the tile's parcel list into the card views that Awake collected, so Awake must run
 * first. SetData also stores the next reset time and the price of the next refresh. Update reads
 * the stored reset time every frame to draw a countdown. The reload button and a tap on the tile
 * both pass a RefreshQuery gate first: the button then asks for confirmation before dispatching
 * SpecialCardDealReset, and the tap opens the deal popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Shop.ShopMessage;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;
using Timestamp = SilvervineServerEngine.Timestamp;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    public class ShopItem_SpecialCardDeal : BaseShopItem
    {
        [SceneObject("./")] private ZenviRen.UI.StateSelector.StateSelector_V3 selector;
        [SceneObject("./ItemIconGroup")] private Transform productRoot;
        [SceneObject("./Button_Reload")] private Button reloadButton;
        [SceneObject("./Button_Reload/Text")] private Text reloadButtonText;
        [SceneObject("./Button_Reload/TextDisable")] private Text reloadButtonTextDisable;
        [SceneObject("./Text_RemainingTime")] private Text remainTimeText;
        
        /// <summary>
        /// Filled once in Awake, and SetData indexes it, so SetData must not run before Awake.
        /// </summary>
        private List<CardView> cardViewList;
        private string myShopType;
        /// <summary>
        /// Stays null until SetData runs, so Update hides the countdown and the reload click does
        /// nothing.
        /// </summary>
        private DateTime? nextDay;
        private int refreshPrice;

        protected override void Awake() {
            base.Awake();
            
            reloadButton.onClick.AddListener(() => {
                if (nextDay == null)
                    return;

                // If this query fails, no dialog opens and no click sound plays.
                var refreshSpecialCardDealList = new ShopSceneModule.RefreshQuery(myShopType);
                if (refreshSpecialCardDealList.Query() == false)
                    return;

                // The hours and minutes of this span, with the price, become format arguments 0, 1
                // and 2. For example, 5h12m left at price 50 gives (5, 12, 50).
                var remain = nextDay.Value - DateTime.UtcNow;

                var message = LocalizationDataRepository.TranslateText("Text/Shop/Refresh");
                // At a price of zero the free wording replaces the priced text, but all three
                // arguments are still passed.
                if (refreshPrice == 0)
                {
                    message = LocalizationDataRepository.TranslateText("Text/Shop/Refresh/Free");
                }
                
                var modalMessage = new ModalModule.OpenDialogueMessage();
                modalMessage.Description = string.Format(message, remain.Hours, remain.Minutes, refreshPrice);
                modalMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                modalMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                // The reset is sent only on confirm; cancelling leaves the deal unchanged.
                modalMessage.OnConfirmAction = () => {
                    var resetMessage = new SpecialCardDealReset();
                    resetMessage.ShopName = myShopType;
                    resetMessage.Dispatch();
                };
                modalMessage.Dispatch();

                SoundModule.PlayUISound(UISound.Click, reloadButton);
            });

            // Uses Unity's default lookup, which skips views that are inactive at this moment.
            // Those views never get data.
            cardViewList = new List<CardView>(productRoot.GetComponentsInChildren<CardView>());

            foreach (CardView cardView in cardViewList)
            {
                var cardInputHandler = cardView.GetComponent<ShowDetailCardPointerHandler>();
                // Opens the detail popup with the tapped view's own card name and level, and lets
                // that popup show the upgrade option.
                cardInputHandler.OnClick = _cardView => {
                    var cardInfo = _cardView.GetCardInfo();

                    var openMessage = new ModalModule.OpenDetailCardPopup();
                    openMessage.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
                    openMessage.Level = cardInfo.Level;
                    openMessage.SetupUpgrade = true;
                    openMessage.Dispatch();
                };
            }
        }

        private void Update()
        {
            string openTimeMessage = string.Empty;
            if (nextDay != null)
            {
                DateTime nextDayValue = nextDay.Value;
                DateTime now = DateTime.UtcNow;
                // Once the reset time has passed, the message stays empty and the label is hidden
                // below.
                if (nextDayValue >= now)
                {
                    var timeSpan = nextDayValue - now;
                    // Hours is only the hours component of the span, so days are dropped. For
                    // example, 1h05m uses the HH:MM text with (1, 5), and 45m uses the
                    // minutes-only text with (45).
                    if (timeSpan.Hours > 0)
                    {
                        string openTimeMessageKey = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD");
                        openTimeMessage = string.Format(openTimeMessageKey, timeSpan.Hours, timeSpan.Minutes);
                    }
                    else 
                    {
                        string openTimeMessageKey = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A");
                        openTimeMessage = string.Format(openTimeMessageKey, timeSpan.Minutes);
                    }
                }
            }

            if (openTimeMessage.IsNullOrEmpty()) 
            {
                remainTimeText.CheckDefaultFont().SetActive(false);
                return;
            }

            remainTimeText.CheckDefaultFont().text = openTimeMessage;
            remainTimeText.CheckDefaultFont().SetActive(true);
        }
        
        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var cardData = new List<CardData>();
            // Each parcel holds a type at index 0 and a name at index 1. Only "card" parcels are
            // kept, in their listed order.
            foreach (var parcel in data.ShopItem.parcelInput.Data)
            {
                switch (parcel[0])
                {
                    case "card":
                        var nextCardData = CardDataRepository.GetCardData(parcel[1]);
                        cardData.Add(nextCardData);
                        break;
                    default:
                        continue;
                }
            }
            
            // Views past the card count are hidden, and cards past the view count are dropped.
            // With 3 views and 2 cards, views 0 and 1 are shown and view 2 is hidden.
            for (var i = 0; i < cardViewList.Count; ++i)
            {
                if (i >= cardData.Count)
                {
                    cardViewList[i].SetActive(false);
                    continue;
                }

                // Each card is shown at the level the card module reports for that card name.
                var getCardLevel = new ZenviRen.CardModule.GetCardLevel();
                getCardLevel.CardName = cardData[i].name;
                getCardLevel.Query();

                cardViewList[i].SetActive(true);
                cardViewList[i].Set(cardData[i], getCardLevel.Level, 0);
            }

            myShopType = data.ShopItemData.ShopName;

            // Only PremiumCardDeal uses the second layout; every other shop name uses the first.
            selector.Set(myShopType == ShopType.PremiumCardDeal ? "ProductType2" : "ProductType1");

            var repository = GameSystem.FindModule<ServerDataModule>();
            var shopData = repository.User.Shop.ReadByKey(myShopType);
            var timezoneOffset = repository.User.Account.TryRead().timezoneOffset;
            // The shop's start date, read with the account's timezone offset, plus one day, stored
            // in UTC for Update and the reload dialog.
            nextDay = (shopData.startDate.ToTimestamp(timezoneOffset) + TimeSpan.FromDays(1)).ToDateTime(Timezone.UTC);

            var shopTable = ShopDataRepository.Find(myShopType);
            // RefreshPrice is a '/'-separated list of integers, indexed by how many refreshes are
            // used, with the index capped at the last allowed slot. With "0/50/100" and a max of
            // 3, counts 0, 1 and 5 give 0, 50 and 100. int.Parse throws on any entry that is not a
            // number.
            var refreshPriceList = shopTable.RefreshPrice.Split('/').Select(int.Parse).ToList();
            var refreshCount = Math.Min(shopData.refreshCount, shopTable.RefreshMaxCount - 1);
            refreshPrice = refreshPriceList[refreshCount];
            
            var isRemainMoney = false;
            var getMoneyQuery = new MoneyModule.GetMoneyQuery(shopTable.RefreshMoneyType);
            // If the money lookup fails, the button stays non-interactable and an error is logged.
            if (getMoneyQuery.Query() == false)
            {
                Trace.Error("ShopItem_SpecialCardDeal - INVALID_MONEY");
            }
            else
            {
                isRemainMoney = refreshPrice <= getMoneyQuery.Money;
            }
            
            reloadButton.interactable = isRemainMoney;

            // Counts the free refreshes as the number of "0" entries. With "0/0/50", one used
            // refresh leaves 1 free and shows the count text; two used switch the button to the
            // cost text.
            var remainFreeRefreshCount = ShopDataRepository.Data[myShopType]
                .RefreshPrice.Split('/')
                .Where(price => price.Equals("0"))
                .Count();
            
            var remainRefreshCount = remainFreeRefreshCount - shopData.refreshCount;
            if (remainRefreshCount <= 0)
            {
                var message = LocalizationDataRepository.TranslateText("Text/ShopScene/SpecialCardDeal/Cost");
                reloadButtonText.CheckDefaultFont().text = string.Format(message, refreshPrice);
                reloadButtonTextDisable.CheckDefaultFont().text = string.Format(message, refreshPrice);
            }
            else
            {
                var message = LocalizationDataRepository.TranslateText("Text/Shop/CardSDealRefresh");
                reloadButtonText.CheckDefaultFont().text = string.Format(message, remainRefreshCount);
                reloadButtonTextDisable.CheckDefaultFont().text = string.Format(message, remainRefreshCount);
            }
            
            if (data.Available)
            {
                // Shows the button only while fewer refreshes than RefreshMaxCount have been used.
                reloadButton.SetActive(shopData.refreshCount <= shopTable.RefreshMaxCount - 1);
            }
            else
            {
                reloadButton.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the same refresh gate as the reload button, then hands this tile's data to the deal
        /// popup.
        /// </summary>
        protected override void OnClick()
        {
            var message = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            if (message.Query() == false)
                return;
            
            var openSpecialCardDealPopup = new SpecialCardDealPopup.OpenSpecialCardDealPopup();
            openSpecialCardDealPopup.Data = data;
            openSpecialCardDealPopup.Dispatch();
        }
    }
}
