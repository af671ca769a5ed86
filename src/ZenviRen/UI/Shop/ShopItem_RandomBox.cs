/*
 * Fills one random-box shop entry and runs its free-purchase countdown. It works like the event
 * random-box entry, but without a card preview or end time, and it switches the free-purchase
 * label through the state selector instead of activating the text object. SetData decides whether
 * a countdown runs by setting freeTimeNext, and Update then reformats the label every frame.
 */
using System;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class ShopItem_RandomBox : BaseShopItem
    {
        /// <summary>
        /// SetData chooses between this selector's FreePurchaseCountOn and FreePurchaseCountOff
        /// states.
        /// </summary>
        [SceneObject("./")]
        StateSelector_V3 selector;

        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_FreePurchaseCount")]
        Text freePurchaseText;

        readonly string FreePurchaseTime = "Text/Shop/FreeGoldTime";
        readonly string FreePurchaseCount = "Text/Shop/FreeGoldCount";

        /// <summary>
        /// Null until SetData stores a next-available time; Update only works while it is set.
        /// </summary>
        Timestamp? freeTimeNext;

        void Update()
        {
            if (null != freeTimeNext)
            {
                var end = (Timestamp)freeTimeNext;
                var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                // After the time has passed, the label keeps its last text and the field stays
                // set.
                if (end >= now)
                {
                    var remain = end - now;
                    string remainTimeText;
                    // For example, 2 h 0 min 30 s formats as "02:00:30", and 59 min 1 s formats as
                    // "59:01".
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
            base.SetData(data);

            var items = data.ShopItemData;
            var item = items.GetFirst();

            ShopItemData shopItemData = data.ShopItemData;

            icon.sprite = BundleResources.Load<Sprite>(item.Image);

            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            if (shopItemData.SellingType == Protocol.SellingType.TimeBonus && 0 < shopItemData.Count)
            {
                selector.Set("FreePurchaseCountOn");

                int targetCardCount = shopItemData.Count;
                int targetAvailableCount = data.ShopItem.availableCount;
                // With uses left, data.TimeBonus decides between the count text and the countdown.
                // With none left, the count text is written and the countdown started, so Update
                // replaces that text while time remains.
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
                selector.Set("FreePurchaseCountOff");
            }
        }
    }
}
