/*
 * Fills one event random-box shop entry from a ShopItemUIData and keeps its free-purchase
 * countdown running. SetData sets the icon and name, decides how the free-purchase label is shown
 * for time-bonus items, shows the first pickup card with its level, and shows the sale end time.
 * When SetData stores a next-available time in freeTimeNext, Update rewrites the label every frame
 * with the time left.
 */
using System;
using System.Linq;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using static ZenviRen.CardModule;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class ShopItem_EventRandomBox : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_FreePurchaseCount")]
        Text freePurchaseText;

        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView;

        [SceneObject("./Text_EndTime")]
        private Text endTimeText;

        /// <summary>
        /// The time key's text takes the formatted remaining time as {0}; the count key is given
        /// the available count and the item count.
        /// </summary>
        readonly string FreePurchaseTime = "Text/Shop/FreeGoldTime";
        readonly string FreePurchaseCount = "Text/Shop/FreeGoldCount";

        /// <summary>
        /// Set by SetData only when a countdown must be shown; while it is null, Update does
        /// nothing.
        /// </summary>
        Timestamp? freeTimeNext;

        void Update()
        {
            if (null != freeTimeNext)
            {
                var end = (Timestamp)freeTimeNext;
                var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                // Once the time has passed, the label keeps the last text written and the field
                // stays set, so this check repeats every frame.
                if (end >= now)
                {
                    var remain = end - now;
                    string remainTimeText;
                    // Hours are left out when zero: 1 h 5 min 3 s gives "01:05:03", 4 min 9 s
                    // gives "04:09".
                    if (0 < remain.Hours)
                        remainTimeText = string.Format("{0:d2}:{1:d2}:{2:d2}", remain.Hours, remain.Minutes, remain.Seconds);
                    else
                        remainTimeText = string.Format("{0:d2}:{1:d2}", remain.Minutes, remain.Seconds);

                    var text = LocalizationDataRepository.TranslateText(FreePurchaseTime);
                    freePurchaseText.CheckDefaultFont().text = string.Format(text, remainTimeText);
                }
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            int cardLevel = 0;
            CardData cardData = null;

            base.SetData(data);

            var items = data.ShopItemData;
            var item = items.GetFirst();
            icon.sprite = BundleResources.Load<Sprite>(item.Image);

            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            ShopItemData shopItemData = data.ShopItemData;

            // Only time-bonus items with a positive count show the free-purchase label; all others
            // hide it.
            if (shopItemData.SellingType == Protocol.SellingType.TimeBonus && 0 < shopItemData.Count)
            {
                freePurchaseText.gameObject.SetActive(true);

                int targetCardCount = shopItemData.Count;
                int targetAvailableCount = data.ShopItem.availableCount;

                // Uses left with data.TimeBonus set show the count text; uses left without it
                // start the countdown; no uses left write the count text and also start the
                // countdown, which Update then overwrites while the time lies ahead.
                if (0 < targetAvailableCount)
                {
                    if (data.TimeBonus)
                    {
                        TextTranslatorEx.SetTextTranslator
                        (freePurchaseText, FreePurchaseCount, targetAvailableCount, targetCardCount);
                    }
                    else
                    {
                        freeTimeNext = data.ShopItem.nextAvailableTime;
                    }
                }
                else
                {
                    TextTranslatorEx.SetTextTranslator(freePurchaseText, FreePurchaseCount, targetAvailableCount, targetCardCount);
                    freeTimeNext = data.ShopItem.nextAvailableTime;
                }
            }
            else
            {
                freePurchaseText.gameObject.SetActive(false);
            }
            // Hidden first so it stays hidden unless a pickup card is found below.
            cardView.SetActive(false);

            var randomBox = RandomBoxDataRepository.GetRandomBoxData(shopItemData.Name);
            if (null != randomBox)
            {
                var cardList = randomBox.GetPickupCardNameList();
                if (0 < cardList.Count)
                {
                    // Only the first pickup card is shown; its level is read from the GetCardLevel
                    // query after running it.
                    var pickupCardName = cardList.First();
                    var query = new GetCardLevel { CardName = pickupCardName };
                    query.Query();

                    cardLevel = query.Level;
                    cardData = CardDataRepository.GetCardData(cardList.First());

                    cardView.Set(cardData, cardLevel);
                    cardView.SetActive(true);
                }

                // A MaxValue end date hides the label; any other date is shown in local time.
                if (shopItemData.EndDate != DateTime.MaxValue)
                {
                    var endTime = shopItemData.EndDate.ToLocalTime();
                    endTimeText.SetActive(true);
                    // The hour is given in 12-hour form: 15 becomes 3 with "PM", 9 stays 9 with
                    // "AM".
                    TextTranslatorEx.SetTextTranslator(endTimeText,
                        "Text/Shop/CardsPackEndTime",
                        endTime.Year,
                        endTime.Month,
                        endTime.Day,
                        endTime.Hour <= 12 ? endTime.Hour : (endTime.Hour - 12),
                        endTime.Hour <= 12 ? "AM" : "PM");
                }
                else
                {
                    endTimeText.SetActive(false);
                }
            }
        }
    }
}
