/*
 * Shows a currency recharge entry with icon, name, amount with any bonus, and a free-purchase
 * countdown. SetData formats the amount one of two ways depending on ShopHelper.IsJapan. It then
 * picks the selector's RemainTimeOn or RemainTimeOff state, and for RemainTimeOn it stores the
 * time the countdown runs to. Update formats the time left every frame and clears freeTimeNext
 * once that time has passed, which stops further updates.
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
	public class ShopItem_Recharge : BaseShopItem
    {
        [SceneObject("./")]
        StateSelector_V3 selector;

        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_Amount")]
        Text amountText;

        [SceneObject("./Text_AmountBonusItem")]
        Text amountBonusText;

        [SceneObject("./Text_FreePurchaseCount")]
        Text freePurchaseText;

        /// <summary>
        /// This key differs from the random-box entries; its text takes the remaining time as {0}.
        /// </summary>
        readonly string FreePurchaseTime = "Text/Shop/FreeGold";

        Timestamp? freeTimeNext;

        void Update()
        {
            if (null != freeTimeNext)
            {
                var end = (Timestamp)freeTimeNext;
                var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                // The field is cleared only here; after that, the label keeps whatever was written
                // last.
                if (now <= end)
                {
                    var remain = end - now;
                    string remainTimeText;
                    // For example, 3 h 7 min 0 s shows "03:07:00"; below one hour, only minutes
                    // and seconds appear.
                    if (0 < remain.Hours)
                        remainTimeText = string.Format("{0:d2}:{1:d2}:{2:d2}", remain.Hours, remain.Minutes, remain.Seconds);
                    else
                        remainTimeText = string.Format("{0:d2}:{1:d2}", remain.Minutes, remain.Seconds);

                    var text = LocalizationDataRepository.TranslateText(FreePurchaseTime);
                    freePurchaseText.CheckDefaultFont().text = string.Format(text, remainTimeText);
                }
                else
                    freeTimeNext = null;
            }
        }

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            if (!ShopHelper.IsJapan())
            {
                var items = data.ShopItemData;
                var item = items.GetFirst();
                icon.sprite = BundleResources.Load<Sprite>(item.Image);

                int totalCount = item.Count;
                // A bonus exists only when the item has exactly two products, and the second
                // product is the bonus; with one product, or three or more, no bonus is used.
                var bonusItem = (2 == data.ShopItemData.ProductDatas.Count) ? data.ShopItemData.ProductDatas[1] : null;
                if (null != bonusItem)
                    totalCount += bonusItem.Count;


                // Outside Japan the bonus is folded into the amount, so 100 base plus 20 bonus
                // shows "120". The separate bonus label is hidden in both branches.
                if (null != bonusItem)
                {
                    amountText.CheckDefaultFont().text = totalCount.ToString();
                    amountBonusText.gameObject.SetActive(false);
                }
                else
                {
                    amountText.CheckDefaultFont().text = item.Count.ToString();
                    amountBonusText.gameObject.SetActive(false);
                }
            }
            else
            {
                var items = data.ShopItemData;
                var item = items.GetFirst();
                icon.sprite = BundleResources.Load<Sprite>(item.Image);

                {
                    // In Japan the amount shows only the base count, and the bonus gets its own
                    // label.
                    amountText.CheckDefaultFont().text = item.Count.ToString();
                }

                { // bonus
                    var bonusItem = (2 == data.ShopItemData.ProductDatas.Count) ? data.ShopItemData.ProductDatas[1] : null;
                    // A zero bonus hides the label; a bonus of 20 shows "+", the translated bonus
                    // word, a space and "20".
                    if (null != bonusItem && 0 < bonusItem.Count)
                    {
                        amountBonusText.gameObject.SetActive(true);
                        amountBonusText.CheckDefaultFont().text = "+" + LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus") + " " + bonusItem.Count.ToString();
                    }
                    else
                    {
                        amountBonusText.gameObject.SetActive(false);
                    }
                }
            }

            // Only time-bonus items with a positive count can show the countdown; all others get
            // RemainTimeOff.
            if (data.ShopItemData.SellingType == Protocol.SellingType.TimeBonus && 0 < data.ShopItemData.Count)
            {
                int targetAvailableCount = data.ShopItem.availableCount;
                // Remaining free uses together with data.TimeBonus hide the countdown; otherwise
                // it is shown and started from the next-available time.
                if (0 < targetAvailableCount && data.TimeBonus)
                {
                    selector.Set("RemainTimeOff");
                }
                else
                {
                    selector.Set("RemainTimeOn");
                    freeTimeNext = data.ShopItem.nextAvailableTime;
                }
            }
            else
            {
                selector.Set("RemainTimeOff");
            }
        }
    }
}
