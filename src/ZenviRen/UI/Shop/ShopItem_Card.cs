/*
 * Fills one shop tile for a card offer and opens a detail popup when it is clicked. SetData reads
 * the card name and amount text from the parcel input row tagged "card". It looks up the static
 * card data, then the player's owned copy through CardModule. It picks one of three gauge states:
 * not held, progress toward the next level, or a plain count. OnClick first runs a shop refresh
 * query and opens the popup only when that query returns true.
 */
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Shop.ShopMessage;
using EvtaRel.Data;
using Melvezo;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public class ShopItem_Card : BaseShopItem
    {
        [SceneObject("./CARD_Hand_RT")]
        CardView cardView;

        [SceneObject("./CardLevelupGauge")]
        StatusSelector upgradeSelector;

        [SceneObject("./CardLevelupGauge")]
        MVProgressBar progressBar;

        [SceneObject("./Text_Gauge")]
        Text progressText;

        [SceneObject("./Text_Amount")]
        Text amountText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            // In each parcel input row, index 0 is a type tag. In the card row, index 1 is the
            // card name and index 2 is the amount shown as text.
            var inputCard = data.ShopItem.parcelInput.Data.FirstOrDefault(x => x[0] == "card");
            var productName = inputCard[1];
            var amount = inputCard[2];

            var cardData = CardDataRepository.GetCardData(productName);
            // These defaults describe an unowned card: level 1, no copies, and the required count
            // for level 1 of its rarity.
            var cardLevel = 1;
            var cardCount = 0;
            var maxCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);

            var cardModule = GameSystem.FindModule<CardModule>();
            if (cardModule != null)
            {
                var card = cardModule.GetCard(productName);
                if (card != null)
                {
                    cardLevel = card.level;
                    cardCount = card.extra;
                    maxCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);

                    // At level 1 both values grow by one. For example, extra 2 with 5 required
                    // becomes 3/6.
                    if (cardLevel == 1)
                    {
                        ++cardCount;
                        ++maxCount;
                    }
                }
            }

            cardView.IsGrayscale = !data.Available;
            // An owned level-1 card has already been raised to a count of at least 1 when extra is
            // non-negative. So this branch is reached when no CardModule or no owned card was
            // found.
            if (cardLevel == 1 && cardCount == 0)
            {
                upgradeSelector.Set("UnUpgradeable");
                upgradeSelector.Set("HideGaugeText");
                FontManager.CheckDefaultFont(progressText).text = LocalizationDataRepository.TranslateText("Text/NotHolding");
                progressBar.Value = 0;
            }
            else if (maxCount > 1)
            {
                // Complete once the held count reaches the requirement. For example, 6/6 is
                // complete, while 3/6 shows progress with a bar value of 0.5.
                var isComplete = cardCount >= maxCount;

                upgradeSelector.Set(!isComplete ? "Progress" : "Complete");
                upgradeSelector.Set("ShowGaugeText");

                FontManager.CheckDefaultFont(progressText).text = cardCount + "/" + maxCount;
                progressBar.Value = maxCount == 0 ? 0 : (float)cardCount / maxCount;
            }
            else
            {
                upgradeSelector.Set("UnUpgradeable");
                upgradeSelector.Set("ShowGaugeText");

                FontManager.CheckDefaultFont(progressText).text = (cardCount <= 0 ? string.Empty : "+")
                                + cardCount;

                progressBar.Value = cardCount;
            }

            cardView.Set(cardData, cardLevel);
            // Turns off the card view's own pointer handler on this tile.
            cardView.GetComponent<ShowDetailCardPointerHandler>().enabled = false;

            // The product name label is optional; if the child is absent, the name is not set.
            var textProductName = transform.FindChildByName<Text>("Text_ProductName");
            if (textProductName != null)
            {
                textProductName.SetTextTranslator(cardData.currentAliasKey);
            }

            FontManager.CheckDefaultFont(amountText).text = amount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClick()
        {
            // The loop body runs exactly once because of the unconditional break.
            while (true)
            {
                if (new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName).Query())
                {
                    var popup = new ShowShopDetailCardPopup();
                    popup.Data = data;
                    popup.StartPosition = transform.TransformPoint(transform.position);
                    popup.Dispatch();
                }

                break;
            }
        }
    }
}
