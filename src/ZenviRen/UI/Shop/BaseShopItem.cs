/*
 * Drives one shop entry's button. SetData stores the entry's ShopItemUIData, activates the object
 * and refreshes the sell state, price, money icon and new mark, then registers a listener on the
 * data that repeats that refresh whenever the data signals a change. A click first runs a refresh
 * query for the item's shop and, if that succeeds, dispatches a detail popup chosen by shop name
 * or by the first product's type. For unavailable random-selling items, UpdateSellType computes a
 * next purchase time, which Update then counts down every frame. Derived classes can override
 * SetData and OnClick.
 */
using ZenviRen.ReddotIndicator;
using ZenviRen.UI.StateSelector;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static ZenviRen.UI.Shop.ShopMessage;
using ZenviRen.Localization;
using ZenviRen.Sound;

namespace ZenviRen.UI.Shop
{
    public abstract class BaseShopItem : MVUIPartBehaviour
    {
        [SceneObject("./")]
        Button button = null;
        [SceneObject("./")]
        StateSelector_V3 sellTypeSelector = null;
        [SceneObject("./Text_Price/MoneyIcon")]
        StateSelector_V3 moneyIconSelector = null;
        [SceneObject("./Text_Price")]
        Text priceText = null;
        [SceneObject("./Text_UntilNextPurchase")]
        Text untilNextPurchaseText = null;

        /// <summary>
        /// Set by SetData; the click handler and every refresh method read it, so SetData must run
        /// before they do.
        /// </summary>
        protected ShopItemUIData data = null;
        /// <summary>
        /// Stays null until UpdateSellType handles an unavailable random-selling item; while it
        /// holds a value, Update writes the countdown.
        /// </summary>
        private DateTime? nextPurchaseTimeUtc = null;

        protected override void Awake()
        {
            base.Awake();

            // The click sound plays after OnClick returns, so it also plays when OnClick returns
            // early.
            button.onClick.AddListener(() =>
            {
                OnClick();
                SoundModule.PlayUISound(UISound.Click, button);
            });
        }

        private void Update()
        {
            if (nextPurchaseTimeUtc != null)
            {
                TimeSpan timeRemaining;
                var now = DateTime.UtcNow;
                var nextPurchaseUtc = nextPurchaseTimeUtc.Value;
                // Once the next purchase time has passed, the label keeps its last text; no zero
                // or negative time is written.
                if (nextPurchaseUtc >= now)
                    timeRemaining = (nextPurchaseUtc - now);
                else
                    return;

                // Fractional seconds are dropped, so 1 h 2 min 3.7 s remaining is shown as
                // 01:02:03.
                timeRemaining = TimeSpan.FromSeconds(Math.Floor(timeRemaining.TotalSeconds));
                FontManager.CheckDefaultFont(untilNextPurchaseText).text = timeRemaining.ToString();
            }
        }

        public virtual void SetData(ShopItemUIData data_)
        {
            data = data_;

            gameObject.SetActive(true);
            // The button can be clicked only while the item is available.
            button.interactable = data.Available;
            
            UpdateSellType();
            UpdatePrice();                      
            UpdateNewIndicator();

            // 내부 이벤트 처리
            data.AddListener(() =>
            {
                // This re-runs the same refresh with whatever the data field now holds.
                button.interactable = data.Available;
                UpdateSellType();
                UpdatePrice();
                UpdateNewIndicator();
            });
        }

        protected virtual void OnClick()
        {
            // If the refresh query for this item's shop returns false, the click does nothing
            // else.
            if (!new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName).Query())
                return;

            // not in ShopData
            switch (data.ShopItemData.ShopName)
            {
                // Gem and gold recharge entries open the money detail popup without looking at
                // their products.
                case nameof(ShopType.GemRecharge):
                case nameof(ShopType.GoldRecharge):
                    new ShowShopMoneyDetailPopup()
                    {
                        Data = data,
                    }.Dispatch();
                    return;
            }

            // Only the first product's type picks the popup. Cash or Money opens the special
            // offers popup when there is more than one product, and the money popup otherwise. Any
            // other type opens nothing.
            var productData = data.ShopItemData.GetFirst();
            switch (productData.Type)
            {
                case ProductType.Cash:
                case ProductType.Money:
                    if (data.ShopItemData.ProductDatas.Count > 1)
                    {
                        new ShowSpecialOffersDetailPopup()
                        {
                            Data = data,
                        }.Dispatch();
                    }
                    else
                    {
                        new ShowShopMoneyDetailPopup()
                        {
                            Data = data,
                        }.Dispatch();
                    }
                    break;

                case ProductType.RandomBox:
                    new ShowShopRandomBoxDetailPopup
                    {
                        Data = data,
                    }.Dispatch();
                    break;

                default:
                    break;
            }
        }

        void UpdateSellType()
        {
            if (data.Available)
            {
                // A time bonus wins over everything else. A non-empty ToyProductId counts as for
                // sale even when the price is 0, and otherwise a price of 0 marks the item free.
                if (data.TimeBonus)
                {
                    sellTypeSelector.Set("FreeProduct");
                }
                else if (!data.ShopItemData.ToyProductId.IsNullOrEmpty())
                {
                    sellTypeSelector.Set("SellItem");
                }
                else
                {
                    var price = data.ShopItemData.ShopPrice;
                    if (price == 0)
                    {
                        sellTypeSelector.Set("FreeProduct");
                    }
                    else
                    {
                        sellTypeSelector.Set("SellItem");
                    }
                }
            }
            else
            {
                // Unavailable items show SoldOut unless they sell randomly. Random items in
                // SpecialCardDeal or SpecialOffer also show SoldOut, and any other random item
                // gets a countdown.
                if (data.ShopItemData.SellingType != SellingType.Random)
                {
                    sellTypeSelector.Set("SoldOut");
                }
                else if (data.ShopItemData.ShopName == ShopType.SpecialCardDeal ||
                    data.ShopItemData.ShopName == ShopType.SpecialOffer)
                {
                    sellTypeSelector.Set("SoldOut");
                }
                else
                {
                    var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                    var row = serverDataModule.User.Shop.ReadByKey(data.ShopItemData.ShopName);
                    // The shop row's start date is read with the account's timezone offset, and
                    // one day is added. For example, a start at 10:00 gives a next purchase at
                    // 10:00 the following day, which is then converted to UTC so Update can
                    // compare it with DateTime.UtcNow.
                    var nextPurchase = row.startDate.ToTimestamp(serverDataModule.User.Account.TryRead().timezoneOffset) + TimeSpan.FromDays(1d);
                    nextPurchaseTimeUtc = nextPurchase.ToDateTime(Timezone.UTC);
                    sellTypeSelector.Set("UntilNextPurchase");
                }
            }
                
        }
        void UpdatePrice()
        {
            var isFreeProduct = false;
            var shopItemData = data.ShopItemData;

            // A non-empty ToyLocalPrice is shown as it is and never marks the item free. Otherwise
            // ShopPrice is shown, and a price of 0 marks the item free.
            if (!shopItemData.ToyLocalPrice.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(priceText).text = shopItemData.ToyLocalPrice;
            }
            else
            {
                if (shopItemData.ShopPrice == 0)
                {
                    isFreeProduct = true;
                }
                FontManager.CheckDefaultFont(priceText).text = shopItemData.ShopPrice.ToString();
            }

            // Each listed currency name selects its own icon state; any other price type, null
            // included, falls back to Cash.
            switch (shopItemData.ShopPriceType)
            {
                case "Gold":
                case "Gem":
                case "Operation":
                case "SpecialMission":
                case "RChallenge":
                case "Arena":
                    moneyIconSelector.Set(shopItemData.ShopPriceType);
                    break;
                default:
                    moneyIconSelector.Set("Cash");
                    break;                
            }

            // The label is shown again first, because an earlier refresh may have hidden it.
            priceText.SetActive(true);

            // Free and time-bonus items set the icon back to Cash and hide the price label.
            if (data.TimeBonus || isFreeProduct)
            {
                moneyIconSelector.Set("Cash");
                priceText.SetActive(false);
            }
        }
        public void UpdateNewIndicator()
        {
            var indicator = transform.GetComponent<StateSelector_V3>();
            // Without a StateSelector_V3 on this object, the new mark is left unchanged.
            if (indicator != null)
            {                    
                // Only a ShowIndicator of true turns the mark on; any other value turns it off.
                indicator.Set(data.ShowIndicator == true ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
            }
        }
    }
}
