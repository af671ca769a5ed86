/*
 * Shows a plain shop entry whose icon and amount come from the item's first product and whose name
 * comes from its display-name key.
 */
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Shop
{
	public class ShopItem_Normal : BaseShopItem
    {
        [SceneObject("./ItemIcon")]
        Image icon;

        [SceneObject("./Text_ProductName")]
        Text nameText;

        [SceneObject("./Text_Amount")]
        Text amountText;

        public override void SetData(ShopItemUIData data)
        {
            base.SetData(data);

            var items = data.ShopItemData;
            var item = items.GetFirst();
            icon.sprite = BundleResources.Load<Sprite>(item.Image);
            TextTranslatorEx.SetTextTranslator(nameText, data.ShopItemData.DisplayNameKey);

            // The amount is the first product's count alone, with no bonus added.
            amountText.CheckDefaultFont().text = item.Count.ToString();
        }
    }
}
