/*
 * Shows a bundle shop tile that lists its products, with a countdown to the shop's next day and
 * bonus text for cash products. Awake binds child slots of ProductGroup into ProductView records
 * and routes card taps in them to a card detail popup. SetData fills those slots from the item's
 * product list and stores the deadline in nextDay. Update then redraws the countdown every frame
 * from nextDay. OnClick opens a special-offers popup only when a shop refresh query succeeds.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Shop.ShopMessage;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class ShopItem_CosmicCluster : BaseShopItem
    {
        [SerializeField] private GameObject eventBand;
        /// <summary>
        /// References to the widgets of one product slot under ProductGroup.
        /// </summary>
        public class ProductView
        {
            public GameObject Root;
            public Image IconImage;
            public CardView CardView;
            public Text NameText;
            public Text CountText;
            public Text BonusText;
        }

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./ProductGroup")]
        Transform productGroup;

        [SceneObject("./Text_RemainingTime")]
        Text remainTimeText;

        readonly int ITEM_MAX_COUNT;
        /// <summary>
        /// One entry per slot, in child order. SetData matches entries to products by the same
        /// index.
        /// </summary>
        List<ProductView> productViewList = new List<ProductView>();
        /// <summary>
        /// Stays null until SetData handles a Fixed, Random or Periodic item. While null, Update
        /// hides the timer.
        /// </summary>
        DateTime? nextDay;

        [MethodImpl(MethodImplOptions.NoInlining)]
        override protected void Awake()
        {
            base.Awake();

            // Slot i is productGroup's i-th child, so the group needs at least ITEM_MAX_COUNT
            // children or GetChild fails.
            for (var i = 0; i < ITEM_MAX_COUNT; ++i)
            {
                var rootChild = productGroup.GetChild(i);
                productViewList.Add(new ProductView
                {
                    Root = rootChild.gameObject,
                    IconImage = rootChild.Find("ItemIcon").GetComponent<Image>(),
                    CardView = rootChild.Find("CARD_Compact_RT").GetComponent<CardView>(),
                    NameText = rootChild.Find("Text_ProductName").GetComponent<Text>(),
                    CountText = rootChild.FindChildByName("Text_Bundle").GetComponent<Text>(),
                    BonusText = rootChild.FindChildByName("Text_Bonus").GetComponent<Text>()
                });
            }

            foreach (var productView in productViewList)
            {
                // A tap on any slot's card passes that CardView to the static OpenCardDetailPopup.
                productView.CardView.GetComponent<ShowDetailCardPointerHandler>().OnClick =
                    OpenCardDetailPopup;
            }
        }

#pragma warning disable UNT0006
#pragma warning disable UNT0001
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Update()
        {
            string timeText = string.Empty;
            // The countdown is shown only while the deadline is still ahead. Once it passes,
            // timeText stays empty and the label is hidden.
            if (nextDay.HasValue && nextDay.Value >= DateTime.UtcNow)
            {
                TimeSpan leftTime = nextDay.Value - DateTime.UtcNow;
                // Hours is the hour component, not the total hours. With 2h 15m left, the
                // hours-and-minutes format gets 2 and 15. With 45m left, the minutes-only format
                // gets 45, and under a minute it shows 0.
                if (leftTime.Hours > 0)
                {
                    var format = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountHHMM/C6E8B0BD");
                    timeText = string.Format(format, leftTime.Hours, leftTime.Minutes);
                }
                else
                {
                    var format = LocalizationDataRepository.TranslateText("Text/ShopScene/Root/ShopCanvas/CloseTimeCountMM/51654A7A");
                    timeText = string.Format(format, leftTime.Minutes);
                }
            }

            // The label's active state is reapplied every frame, so it hides itself as soon as the
            // deadline passes.
            if (!timeText.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(remainTimeText).text = timeText;
                FontManager.CheckDefaultFont(remainTimeText).SetActive(true);
            }
            else
            {
                FontManager.CheckDefaultFont(remainTimeText).SetActive(false);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClick()
        {
            // Runs once; the break ends the loop whether or not the query succeeded.
            while (true)
            {
                if (new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName).Query())
                {
                    var popup = new ShowSpecialOffersDetailPopup();
                    popup.Data = data;
                    popup.Dispatch();
                }

                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(ShopItemUIData data)
        {
            List<ProductData> products;

            base.SetData(data);

            nameText.SetTextTranslator(data.ShopItemData.DisplayNameKey);

            var sellingType = data.ShopItemData.SellingType;
            switch (sellingType)
            {
                // One-time items have no deadline, so their timer label is hidden here.
                case SellingType.Once:
                    remainTimeText.SetActive(false);
                    break;
                case SellingType.Fixed:
                case SellingType.Random:
                case SellingType.Periodic:
                    var network = GameSystem.FindModule<ServerDataModule>();
                    var shopRow = network.User.Shop.ReadByKey(data.ShopItemData.ShopName);
                    var timezoneOffset = network.User.Account.TryRead().timezoneOffset;
                    // The deadline is the shop row's start date, taken in the account's timezone
                    // offset, plus one day, converted to UTC. This keeps it comparable with
                    // DateTime.UtcNow in Update.
                    nextDay = (shopRow.startDate.ToTimestamp(timezoneOffset) + TimeSpan.FromDays(1))
                                                      .ToDateTime(SilvervineServerEngine.Timezone.UTC);
                    break;
                default:
                    break;
            }

            // The event band appears only when the item carries at least one bonus item.
            eventBand.SetActive(data.ShopItemData.BonusItemCount > 0);

            products = data.ShopItemData.ProductDatas;

            // Every slot is hidden first so leftovers from earlier data disappear. Products pair
            // with slots by index, so a Money product at index 1 leaves slot 1 hidden instead of
            // shifting later products up. Slots past the product count also stay hidden.
            for (int i = 0; i < productViewList.Count; ++i)
            {
                var productView = productViewList[i];
                productView.Root.SetActive(false);

                if (i >= products.Count || products[i].Type == ProductType.Money)
                    continue;

                var productType = products[i].Type;
                var displayName = products[i].GetDisplayName();
                var image = products[i].Image;

                productView.Root.SetActive(true);
                FontManager.CheckDefaultFont(productView.NameText).text = displayName;
                FontManager.CheckDefaultFont(productView.CountText).text = string.Format("x{0}", products[i].Count);
                // For card products, the player's current level is queried and shown on a
                // CardView. Other products show the sprite loaded from the product's Image path.
                if (productType == ProductType.Card)
                {
                    var cardName = products[i].Name;
                    var cardLevel = new CardModule.GetCardLevel
                    {
                        CardName = cardName
                    };
                    cardLevel.Query();

                    productView.IconImage.SetActive(false);
                    productView.CardView.SetActive(true);
                    productView.CardView.Set(CardDataRepository.GetCardData(cardName), cardLevel.Level);
                }
                else
                {
                    productView.IconImage.SetActive(true);
                    productView.CardView.SetActive(false);
                    productView.IconImage.sprite = BundleResources.Load<Sprite>(image);
                }

                // Bonus text is off by default; only cash products can turn it on.
                productView.BonusText.SetActive(false);
                if (products[i].Type == ProductType.Cash)
                {
                    var isJp = ShopHelper.IsJapan();
                    // The bonus is the first Money product whose Name appears inside this cash
                    // product's Name. A cash product with no match gets a bonus of 0.
                    var bonusData = products.Find(product => product.Type == ProductType.Money && products[i].Name.Contains(product.Name));
                    var itemCount = products[i].Count;
                    var bonusCount = bonusData == null ? 0 : bonusData.Count;
                    // With Japan detected, a bonus keeps the base count and adds a separate line:
                    // 100 with bonus 20 shows "x100" and "+ <translated Bonus> 20". Otherwise the
                    // bonus is folded into the count, giving "x120".
                    if (isJp && bonusCount > 0)
                    {
                        FontManager.CheckDefaultFont(productView.CountText).text =
                            string.Format("x{0}", products[i].Count);
                        productView.BonusText.SetActive(true);
                        FontManager.CheckDefaultFont(productView.BonusText).text =
                            string.Format("+ {0} {1}", LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus"), bonusCount);
                    }
                    else
                    {
                        // Also reached when bonusCount is 0, which leaves the count text unchanged
                        // at x plus the item count.
                        FontManager.CheckDefaultFont(productView.CountText).text = string.Format("x{0}", itemCount + bonusCount);
                    }
                }
            }
        }
#pragma warning restore UNT0001
#pragma warning restore UNT0006

        /// <summary>
        /// Reads the card name and level from the tapped view and opens the detail popup for that
        /// card with upgrade setup enabled. The loop runs once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OpenCardDetailPopup(CardView _cardView)
        {
            while (true)
            {
                var cardInfo = _cardView.GetCardInfo();
                var popup = new ModalModule.OpenDetailCardPopup();
                popup.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
                popup.Level = cardInfo.Level;
                popup.SetupUpgrade = true;
                popup.Dispatch();
                break;
            }
        }
    }
}
