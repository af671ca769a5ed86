/*
 * A popup that offers one card in several product bundles, one bundle per child of the Products
 * transform. Awake builds a ProductGruop for each child by finding its card views, texts, money
 * icon, button and sold-out label. It wires each button to buy through ShopModule, close the popup
 * and close AcquirableStagePopup. Initialize must run before any click, because it stores the
 * SellData list that the click handlers index into. It fills each bundle from the entry at the
 * same position, so the list needs at least as many entries as there are bundles. It also shows
 * the shop reset time in 12-hour form.
 */
using DG.Tweening;

using Melvezo;
using ZenviRen;
using ZenviRen.UI.StateSelector;
using ZenviRen.UI;
using ZenviRen.Sound;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;
using static ZenviRen.Data.DB;

using static EvtaRel.EpochDateBorder;
using System;

namespace ZenviRen.UI
{
    public partial class CardPurchasePopup : BasePopup
    {
        [SerializeField] private ZenviRen.Localization.TextTranslator subText;
        public class SellData
        {
            public readonly string CardName;
            public readonly int Count;
            public readonly int Price;
            public readonly string MoneyType;
            public readonly bool SoldOut;

            /// <summary>An offer of count cards of the shop item: the price is per card, sold out when fewer are left.</summary>
            public SellData(string cardName, int count, ShopItemData itemData, int availableCount)
            {
                CardName = cardName;
                Count = count;
                // A missing shop price counts as 0. For example, a price of 50 and a count of 3
                // gives 150.
                Price = (itemData.ShopPrice ?? 0) * count;
                MoneyType = itemData.ShopPriceType;
                // With 2 cards left and a bundle of 3, SoldOut is true; with exactly 3 left it
                // stays false.
                SoldOut = availableCount < count;
            }
        }

        public partial class ProductGruop
        {
            public List<CardView> CardViewList;
            public Text CountText;
            public Text PriceText;
            public StateSelector_V3 MoneyIcon;
            public Button Button;
            public GameObject SoldOut;
        }
        
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Text_PurchaseCountTitle/Text_Count")]
        private Text countText;

        [SceneObject("./Text_ResetTime")]
        private Text resetTimeText;

        [SceneObject("./Products")]
        private Transform products;
        
        
        private List<ProductGruop> productGroupList = new List<ProductGruop>();
        private List<SellData> sellDataList;

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < products.childCount; i++)
            {
                // This per-iteration copy of i gives each click handler its own bundle position
                // instead of the loop's final value.
                int index = i;
                var productTransForm = products.GetChild(index);

                var productGroup = new ProductGruop
                {
                    CardViewList = new List<CardView>(productTransForm.GetComponentsInChildren<CardView>()),

                    CountText = productTransForm.FindChildByName<Text>("Text_Amount"),
                    PriceText = productTransForm.FindChildByName<Text>("Text_Price"),
                    MoneyIcon = productTransForm.FindChildByName<StateSelector_V3>("MoneyIcon"),

                    Button = productTransForm.GetComponentInChildren<Button>(),
                    SoldOut = productTransForm.FindChildByName("Text_SoldOut").gameObject,
                };

                productGroup.Button.onClick.AddListener(() =>
                {
                    var shop = GameSystem.FindModule<ShopModule>();

                    if (shop != null)
                    {
                        var sellData = sellDataList[index];
                        if (sellData != null)
                        {
                            shop.BuyCardByGold(sellData.CardName, sellData.Count);
                        }
                    }

                    // Closing and the AcquirableStagePopup close message happen on every click,
                    // including when no ShopModule is found.
                    Close();

                    new AcquirableStagePopup.CloseMessage().Dispatch();
                });

                productGroupList.Add(productGroup);
            }

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                Close();
            });
        }

        public void Initialize(string cardName, List<SellData> sellDataList, int remainCount, int totalCount)
        {
            this.sellDataList = sellDataList;

            // 카드 정보
            var cardDataInfo = CardDataRepository.GetCardData(cardName);
            // The translated alias name is passed as a format argument, and ApplyTranslate is
            // called after it so the text is rebuilt with that name.
            subText.SetStringFormatArgs(LocalizationDataRepository.TranslateText(cardDataInfo.currentAliasKey));
            subText.ApplyTranslate();

            // 판매 목록
            for (int i = 0; i < productGroupList.Count; ++i)
            {
                var productGroup = productGroupList[i];

                // 카드 데이터 연결
                CardModule.GetCardLevel cardLevelQuery = new CardModule.GetCardLevel { CardName = cardName };
                // The level query is issued once per bundle, and every card view in that bundle
                // shows the card at the returned level.
                cardLevelQuery.Query();
                foreach (var cardView in productGroup.CardViewList)
                {
                    cardView.Set(cardDataInfo, cardLevelQuery.Level, 0);
                }

                // 모양 연결
                productGroup.CountText.text = sellDataList[i].Count.ToString();
                productGroup.PriceText.text = sellDataList[i].Price.ToString();
                productGroup.MoneyIcon.Set(sellDataList[i].MoneyType);
                // The buy button and the sold-out label are exclusive: when one is active, the
                // other is hidden.
                productGroup.Button.gameObject.SetActive(!sellDataList[i].SoldOut);
                productGroup.SoldOut.SetActive(sellDataList[i].SoldOut);

                MoneyModule.GetMoneyQuery getMoneyQuery = new MoneyModule.GetMoneyQuery(sellDataList[i].MoneyType);
                getMoneyQuery.Query();

                // A visible button is still disabled when the player's balance in that currency is
                // below the bundle price; an equal balance is enough.
                productGroup.Button.interactable = getMoneyQuery.Money >= sellDataList[i].Price;
            }

            var remainCountString = $"{remainCount}/{totalCount}";
            countText.text = remainCountString;
            
            // The remaining/total text is filled in, but its object is then hidden.
            countText.gameObject.SetActive(false);

            var serverBorderShop = new BorderShop().BorderTime;
            var resetTimeHour = serverBorderShop.Hours;
            string dividedTime = "AM";
            
            // Hours above 12 are shown as PM, so 15:05 becomes "PM 03:05"; hours from 0 to 12 keep
            // AM.
            if (resetTimeHour > 12)
            {
                resetTimeHour -= 12;
                dividedTime = "PM";
            }

            resetTimeText.text = string.Format("{0} {1:00}:{2:00}", dividedTime, resetTimeHour, serverBorderShop.Minutes);
        }
    }
}
