/*
 * Wraps the shop's server calls and the local reads of shop data. Each call method looks up
 * RPCModule through GameSystem at call time and forwards to rpc.Shop. It then turns the reply into
 * caller callbacks, dispatched UI messages or error logs. The read methods take the user's shop
 * and shop item rows from serverData.User and join them with ShopItemDataRepository master data
 * into ShopItemUIData for display. The read methods need serverData.User to be set first, since
 * they dereference it without a check.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Shop;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MVTCG.Network;


namespace ZenviRen
{
    /// <summary>
    /// Shopスキルの処理を担当したModuleを継承するクラス
    /// </summary>
    class ShopModule : Module
    {
        /// <summary>
        /// Injected source of the logged-in user's data. Every read here and the ReadAll guard go
        /// through its User.
        /// </summary>
        [Injection] ServerDataModule serverData;
        
        /// <summary>
        /// すべてのShopを取得し成功すればsuccessを鳴らします。
        /// </summary>
        public void ReadAll(Action<List<string>> success, Action failed = null)
        {
            // Defaults to a no-op so the guard and the error path below can call failed without a
            // null check.
            failed = failed ?? (() => { });

            // With no user loaded, the caller is told of failure at once and no request is sent.
            if (serverData.User is null)
            {
                failed();
                return;
            }

            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.ReadAllAsync(result =>
            {
                success(result.specialOfferProductIds);
            }, result =>
            {
                failed();
                Trace.Error("ReadAllAsync is Failed:" + result.msg);
            });
        }
        
        /// <summary>
        /// Shopデータをリフレッシュを行い成功すればsuccessを鳴らします。
        /// </summary>
        public void Refresh(string shopName, Action success)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // No failure callback is taken, so on an error success is simply never called and only
            // a log line is written.
            rpc.Shop.RefreshAsync(shopName, result =>
            {
                success();
            }, result =>
            {
                Trace.Error("RefreshAsync is Failed:" + result.msg);
            });
        }

        /// <summary>
        /// Shopデータのアイテムを購入を行い成功すればsuccessを、失敗すればfailを鳴らします。
        /// </summary>
        public void Buy(string name, bool timeBonus, Action success, Action fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            rpc.Shop.BuyAsync(name, timeBonus, result =>
            {
                success();
            }, result =>
            {
                fail();
                Trace.Error("BuyAsync is Failed:" + result.msg);
            });
        }

        #region Shop_BuyCardByGold

        /// <summary>
        /// カードを購入します。
        /// </summary>
        public void BuyCardByGold(string cardName, int amount)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The card name string is turned into the CardName enum before sending. The error
            // handler is null, so a failed purchase gives the caller no signal.
            rpc.Shop.BuyCardByGoldAsync(EnumImpl<CardName>.FromRawValue(cardName), amount, result =>
            {
                // UI::カード詳細・インベントリなど
                new DeckEditorMessage.UpdateCard() { CardName = cardName }.Dispatch();
                new DetailCardPopup.Update()
                {
                    CardRow = GameSystem.FindModule<CardModule>().GetCard(cardName)
                }.Dispatch();

                // カードを入手したメッセージは出さない
                MailModule mail = GameSystem.FindModule<MailModule>();
                // The reward modal is shown only when a MailModule exists. PopItemPurchased is
                // keyed by the shop item name returned by the server, not by cardName.
                if (mail != null)
                {
                    new ModalModule.OpenMailRewardCall()
                    {
                        RewardKey = "SHOP_ITEM_PURCHASED",
                        RewardDataList = mail.PopItemPurchased(result.shopItemName),
                        IsSkipPresentation = true
                    }.Dispatch();
                }
            }, null);
        }

        #endregion

        /// <summary>
        /// ShopデータをserverData.Userをもとに取得します
        /// </summary>
        public ShopRow GetShop(string shopName)
        {
            // Returns whatever ReadByKey gives for a missing name, and dereferences User
            // unchecked.
            return serverData.User.Shop.ReadByKey(shopName);
        }

        /// <summary>
        /// ShopItemデータをserverData.Userをもとに取得します
        /// </summary>
        public ShopItemRow GetShopItem(string itemName)
        {
            return serverData.User.ShopItem.ReadByKey(itemName);
        }

        /// <summary>
        /// ShopItemのUIデータをserverData.Userとマスターデータをもとに取得します
        /// </summary>
        public ShopItemUIData GetShopItemUIData(string itemName)
        {
            ShopItemRow row = serverData.User.ShopItem.ReadByKey(itemName);
            // Both the user's row and the master entry must exist. If either is missing, the
            // method returns null rather than a partial object.
            if (row != null && ShopItemDataRepository.Data.TryGetValue(itemName, out var data))
            {
                return new ShopItemUIData(data, row);
            }
            return null;
        }

        /// <summary>
        /// ShopのカタログをもとにShopItemデータを取得します
        /// </summary>
        public List<ShopItemUIData> GetShopItems(string shopName)
        {
            List<ShopItemUIData> shopItems = new List<ShopItemUIData>();
            ShopRow shop = GetShop(shopName);
            if (shop is not null)
            {
                Dictionary<string, ShopItemUIData> datPool = new Dictionary<string, ShopItemUIData>();
                // The catalog is stored as a JSON array of shop item names.
                List<string> list = JsonConvert.DeserializeObject<List<string>>(shop.catalog);
                // 取得中に販売終了になったり変わるケース回避でUTC時間統一
                DateTime now = DateTime.UtcNow;

                foreach (string item in list)
                {
                    // An item is kept only if it has a user row and a master entry, and if it is
                    // on sale now. Both date bounds are exclusive, so an item whose StartDate
                    // equals now is not yet shown.
                    ShopItemRow shopItemRow = GetShopItem(item);
                    if (shopItemRow != null && ShopItemDataRepository.Data.TryGetValue(item, out var value) &&
                       value.StartDate < now && now < value.EndDate)
                    {
                        ShopItemUIData shopItemUIData = new ShopItemUIData(value, shopItemRow);
                        datPool.Add(item, shopItemUIData);
                    }
                }

                // The second pass runs after the pool is complete, so the prerequisite check sees
                // every item on sale. For example, if item B has prerequisite A and A is in the
                // pool, B is hidden. Once A drops out, B appears.
                foreach (var pool in datPool.Values)
                {
                    // 前提条件があるものは合わせて表示しない
                    string pre = pool.ShopItemData.Prerequisite;
                    if (pre.IsNullOrEmpty() == false)
                    {
                        if(datPool.ContainsKey(pre) == true)
                        {
                            continue;
                        }
                    }
                    shopItems.Add(pool);
                }

                // Sorted ascending by DisplayOrder. List.Sort is not stable, so items with equal
                // orders may come out in any order.
                shopItems.Sort((a, b) =>
                {
                    return a.ShopItemData.DisplayOrder.CompareTo(b.ShopItemData.DisplayOrder);
                });
            }
            // An unknown shop name yields an empty list, not null.
            return shopItems;
        }

        /// <summary>
        /// アプリ内課金を実施します。（Google内課金）
        /// </summary>
        /// <param name="stamToken"></param>
        /// <param name="productId"></param>
        /// <param name="realCashMicros"></param>
        /// <param name="market"></param>
        /// <param name="success"></param>
        /// <param name="fail"></param>
        public void BuyInAppPurchase(string stamToken, string productId, long realCashMicros, string market, int currencyType, string currencyCode, string countryCode, Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // The success callback is never invoked. A completed delivery is announced instead by
            // dispatching CompleteBuyShopItem with the product id.
            rpc.Shop.DeliverInAppPurchaseDataAsync(stamToken, productId, realCashMicros, market, currencyType, currencyCode, countryCode, ret => {
                new ShopMessage.CompleteBuyShopItem()
                {
                    ProductId = productId
                }.Dispatch();
            }, error =>
            {
                // On error the caller gets the server message, and the shop's input block is
                // lifted so the UI becomes usable again.
                fail(error.msg);
                new ShopUI.DisableInputBlock().Dispatch();
            });
        }

        /// <summary>
        /// 購入リストアを行います。（OneStore）
        /// </summary>
        public void BillingRestore(Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // A successful restore does nothing here, and success is never called. Only an error
            // reaches the caller.
            rpc.Shop.RestoreInAppPurchaseDataAsync(ret => { }, error =>
            {
                fail(error.msg);
            });
        }

        /// <summary>
        /// ShopItemの購入可否チェック
        /// </summary>
        public void CheckBuyableItem(string shopItemName, Action success, Action<string> fail)
        {
            RPCModule rpc = GameSystem.FindModule<RPCModule>();
            // Only the yes or no of the server check is passed on. On refusal, fail receives the
            // server's message.
            rpc.Shop.CheckBuyableAsync(shopItemName, ret =>
            {
                success();
            }, error =>
            {
                fail(error.msg);
            });
        }
    }
}
