/*
 * Fills one row of a scrolling reward list from an InstantCompleteScrollData: it titles the row by
 * its position, sorts the rewards and binds each to a reward slot. Slots are pooled in
 * rewardSlotList across SetData calls: existing ones are reused, new ones are instantiated only
 * when the list grows, and surplus ones are hidden. Because the rewards are sorted in place and
 * slots are filled by index, slot i always shows reward i, which the card-level handler relies on
 * to refresh the right slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using EvtaRel;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.SpecialMission
{
    using static ZenviRen.Data.DB;
    public class InstantCompleteScrollItem : ScrollItem
    {
        [SerializeField] private GameObject line;
        /// <summary>
        /// Pool of spawned slots, kept between SetData calls; it only grows, and entries past the
        /// current reward count are deactivated rather than destroyed.
        /// </summary>
        List<RewardSlot_V2> rewardSlotList = new List<RewardSlot_V2>();

        [SceneObject("./")] StateSelector_V3 selector;
        [SceneObject("./ScrollItemTitle")] Text countText;
        [SceneObject("./RewardListGroup")] Transform rewardListGroup;

        private InstantCompleteScrollData data;

        public override void SetData(IScrollItemData scrollData)
        {
            data = scrollData as InstantCompleteScrollData;

            selector.Set("Initialize");

            // The divider line is shown on every row except the first (Index 0).
            line.SetActive(data.Index > 0);

            // The title shows a one-based number, so Index 0 is displayed as 1.
            this.countText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteScrollItem/ScrollItemTitle/858E1167", data.Index + 1);

            // Sorts the caller's list in place. Gold gets key 0, Exp key 1 and everything else key
            // 3, so [Card, Exp, Gold] becomes [Gold, Exp, Card]. The order among other rewards is
            // not fixed.
            data.RewardDataList.Sort((a, b) => ProductNameToInt(a.ProductName).CompareTo(ProductNameToInt(b.ProductName)));

            var slot = BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2);
            
            for (int i = 0; i < data.RewardDataList.Count; i++)
            {
                var reward = data.RewardDataList[i];

                RewardSlot_V2 slot_ = null;

                if (i < this.rewardSlotList.Count)
                {
                    slot_ = this.rewardSlotList[i];
                    slot_.SetActive(true);
                }
                else
                {
                    slot_ = Instantiate(slot, this.rewardListGroup);
                    rewardSlotList.Add(slot_);
                }

                ProductType product;
                // A reward whose name is a MoneyType value counts as Money whatever its
                // ProductType string says; otherwise that string is parsed into ProductType.
                if (EnumImpl<MoneyType>.HasValue(reward.ProductName))
                {
                    product = ProductType.Money;
                }
                else
                {
                    product = EnumEx.Parse<ProductType>(reward.ProductType);
                }


                slot_.SetData(new ProductData(product, reward.ProductName, reward.Count));

                var detailHandler = slot_.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT");
                // Plain assignment replaces any handler set on a reused slot, so clicks do not
                // stack up across refreshes. Clicking a card opens its detail popup at the shown
                // level with upgrade set up.
                detailHandler.OnClick = (cardView) =>
                {
                    var info = cardView.GetCardInfo();
                    var cardData = CardDataRepository.GetCardData(info.CardName);

                    var openDetail = new ModalModule.OpenDetailCardPopup();
                    openDetail.CardData = cardData;
                    openDetail.Level = info.Level;
                    openDetail.SetupUpgrade = true;
                    openDetail.Dispatch();
                };
            }

            // Hides slots left over from an earlier, longer reward list.
            for (int i = data.RewardDataList.Count; i < rewardSlotList.Count; i++)
            {
                rewardSlotList[i].SetActive(false);
            }
        }

        public void SetSingle()
        {
            this.countText.SetTextTranslator("Text/_workbench_dev00001_3/Canvas/InstantCompleteScrollItem/ScrollItemTitle/06712D03");
        }

        public void Play()
        {
            this.selector.Set("Play");
        }

        [Handler]
        void Handler(CardLevelUpModule.UpdateCardLevel msg)
        {
            // Re-binds only the slots whose reward name matches the upgraded card. This relies on
            // rewardSlotList[i] holding RewardDataList[i] from the last SetData.
            for (int i = 0; i < data.RewardDataList.Count; i++)
            {
                var reward = data.RewardDataList[i];

                if (msg.CardName != reward.ProductName)
                    continue;

                ProductType product = ProductType.Money;
                if (!EnumImpl<MoneyType>.HasValue(reward.ProductName))
                {
                    product = EnumEx.Parse<ProductType>(reward.ProductType);
                }

                rewardSlotList[i].SetData(new ProductData(product, reward.ProductName, reward.Count));
            }
        }

        int ProductNameToInt(string productName)
        {
            switch (productName)
            {
                case "Gold":
                    return 0;
                case "Exp":
                    return 1;
                default:
                    // Any reward other than Gold or Exp sorts after both.
                    return 3;
            }
        }
    }
}
