/*
 * Shows a shop entry with icon, name and description, and on click refreshes the shop before
 * opening a detail popup chosen by the first product's type.
 */
using System;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using static ZenviRen.UI.Shop.ShopMessage;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Shop
{
    public class ShopItem_Month : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_ProductComment")]
        Text descriptionText;

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var items = data.ShopItemData;
            var item = items.GetFirst();
            icon.sprite = BundleResources.Load<Sprite>(item.Image);
            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            TextTranslatorEx.SetTextTranslator(descriptionText, data.ShopItemData.DescriptionKey);
        }

        protected override void OnClick()
        {
            // The popup opens only when the refresh query reports success; otherwise the click
            // does nothing.
            var query = new ShopSceneModule.RefreshQuery(data.ShopItemData.ShopName);
            if (query.Query())
            {
                var item = data.ShopItemData.GetFirst();
                // A deck opens the deck popup with the deck's name, a subscription opens the
                // subscription popup, and any other type opens nothing.
                switch (item.Type)
                {
                    case ProductType.Deck:
                        new ShowShopDeckDetailPopup { Data = data, DeckName = item.Name }.Dispatch();
                        break;

                    case ProductType.Subscription:
                        new ShowSubscriptionDetailPopup { Data = data }.Dispatch();
                        break;
                }
            }
        }
    }
}
