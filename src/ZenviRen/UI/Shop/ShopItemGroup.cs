/*
 * Builds one shop section: its title, a countdown comment, a balance display and an optional paid
 * refresh button, plus a grid of item cards whose prefab depends on the shop type. A controller
 * calls InitTitle, which stores the shop type, comment and refresh data and then runs
 * SetRefreshData. It also calls InitItemList to rebuild the cards and the two lookup tables.
 * Update redraws the countdown each frame from nextDay. The refresh button's click handler and the
 * CompleteBuyShopItem handler both read state set by those init calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Shop.ShopSceneModule;
using static ZenviRen.UI.Shop.ShopMessage;
using ZenviRen.Protocol;
using static ZenviRen.UI.Modal.ModalModule;
using IxmeZa;
using MVTCG.Network;
using EvtaRel;
using SilvervineServerEngine;
using ZenviRen.Localization;
using ZenviRen;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// UI part for a single shop category; all of its behaviour depends on InitTitle and
    /// InitItemList having been called first.
    /// </summary>
    public class ShopItemGroup : MVUIPartBehaviour
    {
        [SerializeField] private GameObject costGroup;
        /// <summary>
        /// Maps each item's ShopItemData.Name to its spawned card; InitItemList uses Add, so two
        /// items with the same name in one list throw.
        /// </summary>
        [SerializeField] private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
        /// <summary>
        /// Bundles the server row (start date, refresh count) with the shop's static data, and
        /// whether players may pay to refresh this shop.
        /// </summary>
        public class RefreshData
        {
            public ShopRow Row { get; set; }
            public ZenviRen.ShopData Data { get; set; }
            public bool IsUserRefresh { get; set; }
        }

        /// <summary>
        /// Prefix for shopItemDatas keys of items that carry a ToyProductId; OnHandle looks up
        /// msg.ProductId first, so such entries are found only when that id arrives in the same
        /// prefixed form.
        /// </summary>
        private readonly string IN_APP_PURCHASE = "InAppPurchase_";

        #region
        [Melvezo.SceneObject("./TitleText")] private Text titleText;
        [Melvezo.SceneObject("./CommentText")] private Text commentText;
        [Melvezo.SceneObject("./Button_Refresh")] private Button refreshButton;
        [Melvezo.SceneObject("./Button_Refresh/Button/Text/Text_Price")] private Text refreshCostText;
        [Melvezo.SceneObject("./Button_Refresh/Button/TextDisable/Text_Price")] private Text refreshCostDisabledText;
        [Melvezo.SceneObject("./Button_Refresh/Button/MoneyIcon")] private StateSelector_V3 refreshCostIconSelector;
        [Melvezo.SceneObject("./")] private ContentSizeFitter shopGroupSizeFitter;
        [Melvezo.SceneObject("./ItemGroup")] private ContentSizeFitter itemGroupSizeFitter;
        [Melvezo.SceneObject("./ItemGroup")] private GridLayoutGroup itemGroupGrid;
        #endregion

        [Melvezo.SceneObject("./CostGroup/RewardIcon")] private StateSelector_V3 costIcon;
        [Melvezo.SceneObject("./CostGroup/Text_Cost")] private Text costText;

        string myShopType;
        string comment = null;
        RefreshData refreshData;
        /// <summary>
        /// End of the current refresh period in UTC; it stays null until SetRefreshData runs with
        /// non-null refresh data, and while null both the countdown and the refresh click do
        /// nothing.
        /// </summary>
        DateTime? nextDay = null;
        /// <summary>
        /// Price of the next refresh, chosen in SetRefreshData and shown in the confirm dialogue.
        /// </summary>
        int refreshPrice = 0;

        /// <summary>
        /// InitTitle indexes this map directly, so every shop type passed to it must have an entry
        /// here.
        /// </summary>
        Dictionary<string, string> titleNames;

        protected override void Awake()
        {
            base.Awake();

            this.titleNames = new Dictionary<string, string>
            {
                { EvtaRel.ShopType.Tutorial, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/035AAD69" },
                { EvtaRel.ShopType.NewArrivals, "ShopUI/Tab/New" },
                { EvtaRel.ShopType.GemRecharge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/1DFA8DF8" },
                { EvtaRel.ShopType.GoldRecharge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/7EF25747" },
                { EvtaRel.ShopType.SpecialOps, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/3B55EB59" },
                { EvtaRel.ShopType.Trial, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/9686EC7C" },
                { EvtaRel.ShopType.RChallenge, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/Challenge" },
                { EvtaRel.ShopType.Arena, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/Arena" },
                { EvtaRel.ShopType.CardPack, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/035AAD69" },
                { EvtaRel.ShopType.MonthlyPackage, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/37BC4F99" },
                { EvtaRel.ShopType.SpecialCardDeal, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/38657755" },
                { EvtaRel.ShopType.PremiumCardDeal, "Text/Shop/PremiumCardDealTitle" },
                { EvtaRel.ShopType.NewSpecialOffer, "Text/Shop/NewSpecialOfferTitle" },
                { EvtaRel.ShopType.Package, "Text/Shop/PackageTitle" },
                { EvtaRel.ShopType.SpecialOffer, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/BD83C943" },
                { EvtaRel.ShopType.DailyOffer, "Text/ShopScene/Root/ShopCanvas/NotchSupport/ShopUI/ShopCategory/D0F00FE3" },
                { EvtaRel.ShopType.DevOnly, "Text/_workbench_devuser01_3/Canvas/OptionPopup/Frame/ContentsGroup/Dev/TitleText/029DA329" },
            };
            // Both stay hidden until InitTitle and SetRefreshData decide whether they apply.
            refreshButton.SetActive(false);
            commentText.SetActive(false);

            // The click handler checks in order: a period end is known, user refresh is allowed,
            // and RefreshQuery for this shop passes; only then does it ask for confirmation.
            refreshButton.onClick.AddListener(() =>
            {
                if(this.nextDay == null)
                    return;

                if (this.refreshData.IsUserRefresh == false)
                    return;
                    
                var query = new ShopSceneModule.RefreshQuery(myShopType);
                if(query.Query() == false)
                    return;

                var Text_ = LocalizationDataRepository.TranslateText("Text/Shop/Refresh");
                // Hours and Minutes are components, not totals; with 5 h 30 m left the dialogue
                // gets 5 and 30, and any whole days in the span are dropped.
                var diff = this.nextDay.Value - DateTime.UtcNow;
                var modal = new OpenDialogueMessage
                {
                    Description = string.Format(Text_, diff.Hours, diff.Minutes, this.refreshPrice),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                    OnConfirmAction = () =>
                    {
                        // The reset request is sent only when the player confirms; cancelling
                        // sends nothing.
                        var msg = new ResetShopItem();
                        msg.ShopName = myShopType;
                        msg.Dispatch();
                    }
                };
                modal.Dispatch();

                SoundModule.PlayUISound(UISound.Click, refreshButton);
            });
        }

        /// <summary>
        /// The comment is used as a format string with {0} as hours and {1} as minutes left. Once
        /// nextDay has passed the method returns early, so the last drawn value stays on screen.
        /// </summary>
        void Update()
        {
            if (comment.IsNullOrEmpty())
                return;

            if (nextDay == null)
                return;

            DateTime time = nextDay.Value;
            DateTime now = DateTime.UtcNow;
            if (time < now)
                return;
            
            var timeSpan = time - now;
            commentText.CheckDefaultFont().text = string.Format(comment, timeSpan.Hours, timeSpan.Minutes);
        }

        [Handler]
        void OnHandle(CompleteBuyShopItem msg)
        {
            // Lookup uses the product id when present, otherwise the item name, matching how
            // InitItemList keyed shopItemDatas.
            var key = msg.ProductId ?? msg.ShopItemData.Name;
            ShopItemUIData data;
            if (shopItemDatas.TryGetValue(key, out data))
            {
                // Asks for the bought item's shop group to be refreshed, then shows the purchase
                // result; purchases not listed in this group are ignored.
                new RefreshGroup { ShopType = data.ShopItemData.ShopName }.Dispatch();
                AfterPurchase(data.ShopItemData);
            }
        }

        /// <summary>
        /// Random boxes get no follow-up here. Other items either show their rewards at once, using
        /// the purchase records popped from the mail module, or open the mailbox when the item has
        /// a ToyProductId.
        /// </summary>
        void AfterPurchase(ShopItemData data)
        {
            var product = data.GetFirst();
            if (product.Type != ProductType.RandomBox)
            {
                if (data.ToyProductId.IsNullOrEmpty())
                {
                    var mailModule = GameSystem.FindModule<MailModule>();
                    var rewardQuery = new OpenMailRewardCall();
                    rewardQuery.RewardKey = "SHOP_ITEM_PURCHASED";
                    rewardQuery.RewardDataList = mailModule.PopItemPurchased(data.Name);
                    rewardQuery.IsSkipPresentation = true;
                    rewardQuery.Dispatch();
                }
                else
                {
                    var msg = new OpenMailBoxPopup();
                    msg.Dispatch();
                }
            }
        }

        /// <summary>
        /// Fields are stored before SetRefreshData runs because it reads refreshData. The refresh
        /// button's click handler later reads myShopType and refreshData.
        /// </summary>
        public void InitTitle(string shopType, string comment_, RefreshData refresh, string shopPriceType = null)
        {
            this.myShopType = shopType;
            this.comment = comment_;
            refreshData = refresh;

            titleText.SetTextTranslator(titleNames[shopType]);
            // The comment text is hidden when empty; otherwise it shows the raw format string
            // until Update next rewrites it with the remaining time.
            commentText.SetActive(!comment.IsNullOrEmpty());
            commentText.CheckDefaultFont().text = comment;

            // When a price type is given but its money query fails, costGroup is left in whatever
            // state it already had.
            if(shopPriceType != null)
            {
                var query = new MoneyModule.GetMoneyQuery(shopPriceType);
                if(query.Query() == true)
                {
                    this.costGroup.SetActive(true);
                    this.costIcon.Set(shopPriceType);
                    this.costText.CheckDefaultFont().text = query.Money.ToString();
                }
            }
            else
            {
                this.costGroup.SetActive(false);
            }

            SetRefreshData();
        }

        /// <summary>
        /// Purchase lookup for OnHandle, keyed by item name, or by IN_APP_PURCHASE plus
        /// ToyProductId for items that carry one.
        /// </summary>
        Dictionary<string, ShopItemUIData> shopItemDatas = new Dictionary<string, ShopItemUIData>();

        /// <summary>
        /// Rebuilds the grid from scratch: both lookup tables and the grid's children are cleared
        /// before the new items are spawned in list order.
        /// </summary>
        public void InitItemList(string shopType, List<ShopItemUIData> itemDataQueue)
        {
            items.Clear();
            this.itemGroupGrid.transform.ClearChildren();

            shopItemDatas.Clear();

            foreach (var itemData in itemDataQueue)
            {
                string prefabPath;

                switch (shopType)
                {
                    case EvtaRel.ShopType.GemRecharge:
                    case EvtaRel.ShopType.GoldRecharge:
                        prefabPath = "ShopItem_Recharge_V2";
                        break;

                    case EvtaRel.ShopType.SpecialOps:
                    case EvtaRel.ShopType.Challenge:
                    case EvtaRel.ShopType.RChallenge:
                    case EvtaRel.ShopType.Arena:
                        // Card and card-pack products get the card layout; any other first product
                        // gets the normal layout.
                        prefabPath = itemData.ShopItemData.GetFirst().Type == ProductType.Card || itemData.ShopItemData.GetFirst().Type == ProductType.CardPack ? "ShopItem_Mode_Card_V2" : "ShopItem_Mode_Normal_V2";
                        break;

                    case EvtaRel.ShopType.CardPack:
                    case EvtaRel.ShopType.NewArrivals:
                        // Items whose first product has a count above one get no card here;
                        // continue skips them entirely, so they are not added to either lookup
                        // table.
                        if (itemData.ShopItemData.ProductDatas[0].Count > 1)
                            continue;
                        else
                        {
                            var randomBoxData = ZenviRen.Data.DB.RandomBoxDataRepository.GetRandomBoxData(itemData.ShopItemData.ProductDatas[0].Name);
                            // A box whose random-box data lists any pickup cards uses the event
                            // prefab; a missing entry or an empty pickup list falls back to the
                            // plain box prefab.
                            prefabPath = randomBoxData != null && randomBoxData.GetPickupCardNameList().Count > 0 ? "ShopItem_EventRandomBox" : "ShopItem_RandomBox_V2";
                        }
                        break;

                    case EvtaRel.ShopType.DailyOffer:
                        prefabPath = itemData.ShopItemData.GetFirst().Type == ProductType.Card || itemData.ShopItemData.GetFirst().Type == ProductType.CardPack ? "ShopItem_Daily_Card_V2"
                                : itemData.ShopItemData.GetFirst().Type == ProductType.RandomBox ? "ShopItem_RandomBox_V2"
                                : "ShopItem_Daily_Normal_V2";
                        break;

                    case EvtaRel.ShopType.SpecialCardDeal:
                    case EvtaRel.ShopType.PremiumCardDeal:
                        prefabPath = "ShopItem_SpecialCardDeal_V2";
                        break;

                    case EvtaRel.ShopType.NewSpecialOffer:
                        prefabPath = "ShopItem_CosmicCluster_V2";
                        break;
                    case EvtaRel.ShopType.Package:
                    case EvtaRel.ShopType.MonthlyPackage:
                        prefabPath = "ShopItem_Package_V2";
                        break;

                     case EvtaRel.ShopType.SpecialOffer:
                        prefabPath = "ShopItem_CosmicCluster_V2";
                        break;

                    case EvtaRel.ShopType.DevOnly:
                        prefabPath = "ShopItem_RandomBox_V2";
                        break;

                    case EvtaRel.ShopType.Tutorial:
                        prefabPath = "ShopItem_RandomBox_V2";
                        break;

                    // Unlisted shop types get an empty path, and their items are silently skipped
                    // below.
                    default:
                        prefabPath = string.Empty;
                        break;
                }

                if (prefabPath.Length > 0)
                {
                    var prefabObject = BundleResources.Load<BaseShopItem>("Prefabs/UI/" + prefabPath);
                    if (prefabObject != null)
                    {
                        // The card is spawned under this object and given its data before its size
                        // is read. Only then is it moved into the grid.
                        var instantiateObject = UnityEngine.Object.Instantiate(prefabObject, this.transform);
                        instantiateObject.SetData(itemData);

                        var rect = instantiateObject.GetComponent<RectTransform>().rect;
                        // Every spawned card overwrites the grid cell size, so the last card's
                        // rect sets the size for all of them.
                        this.itemGroupGrid.cellSize = new Vector2(rect.size.x, rect.size.y);

                        instantiateObject.transform.SetParent(this.itemGroupGrid.transform);
                        instantiateObject.name = instantiateObject.name + "_" + itemData.ShopItemData.Name;

                        items.Add(itemData.ShopItemData.Name, instantiateObject.gameObject);

                        if(itemData.ShopItemData.ToyProductId.IsNullOrEmpty())
                        {
                            shopItemDatas.Add(itemData.ShopItemData.Name, itemData);
                        }
                        else
                        {
                            // Several items with the same ToyProductId share one key; the first
                            // one in the list is kept and later ones are not added.
                            var key = string.Concat(IN_APP_PURCHASE, itemData.ShopItemData.ToyProductId);
                            if(shopItemDatas.ContainsKey(key) == false)
                                shopItemDatas.Add(key, itemData);
                        }
                    }
                    else
                    {
                        Debug.Log("Prefab Instantiate Failed : Prefabs/UI/" + prefabPath);
                    }
                }
            }

            // Disabling and re-enabling each fitter makes it recompute its size for the new
            // children; the item grid goes first so the outer group measures the updated grid.
            this.itemGroupSizeFitter.enabled = false;
            this.itemGroupSizeFitter.enabled = true;

            this.shopGroupSizeFitter.enabled = false;
            this.shopGroupSizeFitter.enabled = true;
        }

        /// <summary>
        /// Returns null when no card with that name was spawned by the last InitItemList.
        /// </summary>
        public GameObject FindItemByName(string itemName)
        {
            GameObject obj = null;
            items.TryGetValue(itemName, out obj);
            return obj;
        }

        /// <summary>
        /// Does nothing without refresh data, which leaves nextDay and the button as they were.
        /// </summary>
        void SetRefreshData()
        {
            if (this.refreshData == null)
                return;

            var serverData = GameSystem.FindModule<ServerDataModule>();
            var tzOffset = serverData.User.Account.TryRead().timezoneOffset;
            var row = this.refreshData.Row;
            
            // The period ends one day after the row's start date, read with the account's timezone
            // offset and converted to UTC for comparison with DateTime.UtcNow.
            this.nextDay = (row.startDate.ToTimestamp(tzOffset) + TimeSpan.FromDays(1.0)).ToDateTime(Timezone.UTC);
            if(this.refreshData.IsUserRefresh == false)
            {
                refreshButton.SetActive(false);
                return;
            }

            var refreshData = this.refreshData;
            var data = refreshData.Data;
            // RefreshPrice is a slash-separated list indexed by how many refreshes have been used;
            // int.Parse throws on a non-numeric entry.
            var priceList = data.RefreshPrice.Split('/').Select(int.Parse).ToList();
            // The index is capped at RefreshMaxCount - 1. With "10/20/40", a max of 3 and a count
            // of 5, min(5, 2) = 2 gives a price of 40.
            var refreshCount = Math.Min(row.refreshCount, data.RefreshMaxCount - 1);

            this.refreshPrice = priceList[refreshCount];
            
            var costIconStr = data.RefreshMoneyType;
            var moneyQuery = new MoneyModule.GetMoneyQuery(costIconStr);

            if(moneyQuery.Query())
            {
                // Only one of the two price texts is updated: the normal one when the balance
                // covers the price, the disabled one otherwise. The button is shown either way,
                // but can be clicked only if affordable.
                var haveMoney = this.refreshPrice <= moneyQuery.Money;
                this.refreshCostIconSelector.Set(costIconStr);
                if (haveMoney)
                {
                    this.refreshCostText.CheckDefaultFont().text = this.refreshPrice.ToString();
                }
                else
                {
                    this.refreshCostDisabledText.CheckDefaultFont().text = this.refreshPrice.ToString();
                }

                this.refreshButton.SetActive(true);
                this.refreshButton.interactable = haveMoney;
            }
            else
            {
                // With an unknown money type the button is hidden, so no refresh can be offered.
                Trace.Error("SerRefreshData() - INVALID_MONEY");
                this.refreshButton.SetActive(false);
                return;
            }
        }
    }

    /// <summary>
    /// UI에서 ShopItem 자식에게 공통적으로 필요한 값을 여기다 담아서 넘깁니다.
    /// </summary>
    public class ShopItemUIData : UnityEngine.Events.UnityEvent
    {
        /// <summary>
        /// Static item definition; its SellingType and products drive the flags below and the
        /// prefab choice in ShopItemGroup.
        /// </summary>
        public readonly ShopItemData ShopItemData;
        /// <summary>
        /// Per-user row carrying the remaining count and the next free-claim time.
        /// </summary>
        public readonly ShopItemRow ShopItem;

        public readonly bool Available;
        public readonly bool TimeBonus;
        public bool ShowIndicator { get; set; }

        /// <summary>
        /// TimeBonus: a free claim is ready now (claims left and nextAvailableTime reached); it also
        /// raises the new-item dot. A TimeBonus item stays buyable for its price when no claim is ready.
        /// </summary>
        public ShopItemUIData(ShopItemData shopItemData, ShopItemRow shopItem)
        {
            ShopItemData = shopItemData;
            ShopItem = shopItem;

            bool timeBonusItem = shopItemData.SellingType == SellingType.TimeBonus;
            // Time-bonus items always count as available, even at zero claims left, because they
            // can still be bought for their price. Other items need a positive availableCount.
            Available = timeBonusItem || 0 < shopItem.availableCount;
            // With availableCount 0 a time-bonus item is Available but not TimeBonus. With 1 claim
            // left and nextAvailableTime already passed, both are true.
            TimeBonus = timeBonusItem && 0 < shopItem.availableCount
                        && shopItem.nextAvailableTime <= Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            // The indicator starts equal to TimeBonus, and its setter lets callers clear it later.
            ShowIndicator = TimeBonus;
        }
    }
}
