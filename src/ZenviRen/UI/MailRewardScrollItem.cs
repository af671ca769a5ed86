/*
 * Draws one row of the mail reward list. MailRewardScrollData carries up to three rewards, and
 * MailRewardScrollItem fills its child RewardSlot_V2 slots from them and hides the slots left
 * over. Clicking a slot's compact card opens a detailed card popup.
 */
using System;
using EvtaRel;
using Melvezo;
using System.Collections.Generic;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.Modal;

namespace ZenviRen.UI
{
    public class MailRewardScrollData : IScrollItemData
    {
        /// <summary>
        /// The capacity of 3 only presizes the list; the popup's grouping is what keeps each row at
        /// three or fewer.
        /// </summary>
        public List<MailRewardData> RewardDataList = new List<MailRewardData>(3);
    }

    public class MailRewardScrollItem : ScrollItem
    {
        [SceneObject("./")]
        HorizontalLayoutGroup horizontalLayoutGroup;

        List<RewardSlot_V2> rewardSlotList;

        protected override void Awake()
        {
            base.Awake();

            // Slots are taken in child order, so slot i shows the row's i-th reward.
            rewardSlotList = new List<RewardSlot_V2>(GetComponentsInChildren<RewardSlot_V2>());

            foreach (var slot in rewardSlotList)
            {
                // Each slot's compact card view opens the detail popup when clicked.
                slot.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT").OnClick = CardCompact_Desc;
            }
        }


        public override void SetData(IScrollItemData scrollData)
        {
            var mailRewardScrollData = scrollData as MailRewardScrollData;

            for (int i = 0; i < rewardSlotList.Count; i++)
            {
                if (i < mailRewardScrollData.RewardDataList.Count)
                {
                    var data = mailRewardScrollData.RewardDataList[i];
                    ProductType productType;

                    // A product name matching a MoneyType value forces ProductType.Money whatever
                    // the ProductType string says; otherwise the ProductType string is parsed.
                    if (EnumImpl<MoneyType>.HasValue(data.ProductName))
                        productType = ProductType.Money;
                    else
                        productType = EnumEx.Parse<ProductType>(data.ProductType, false);

                    rewardSlotList[i].SetActive(true);
                    rewardSlotList[i].SetData(new ProductData(productType, data.ProductName, data.Count));
                }
                else
                {
                    // Slots beyond the row's reward count are hidden; a row of 1 shows one slot.
                    rewardSlotList[i].SetActive(false);
                }
            }

            // Only the first row is centered; later rows align left, so a trailing partial row
            // lines up under the full rows above it.
            horizontalLayoutGroup.childAlignment = Index == 0 ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
        }


        /// <summary>
        /// Opens the detail popup for the clicked card at its shown level, with SetupUpgrade turned
        /// on.
        /// </summary>
        static void CardCompact_Desc(CardView cardView)
        {
            var info = cardView.GetCardInfo();
            ModalModule.OpenDetailCardPopup openDetailCardView = new ModalModule.OpenDetailCardPopup() {
                CardData = CardDataRepository.GetCardData(info.CardName)
            };

            openDetailCardView.Level = info.Level;
            openDetailCardView.SetupUpgrade = true;
            openDetailCardView.Dispatch();
        }
    }
}
