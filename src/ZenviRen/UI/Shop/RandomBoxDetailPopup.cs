/*
 * Shows the detail popup for a random-box shop item and runs its buy animation. The
 * ShowShopRandomBoxDetailPopup handler stores the item, an optional ten-pack counterpart and the
 * box data in fields, lays out the box, pickup cards and end date, and then calls UpdateMoney,
 * UpdatePrice and UpdateFree to set the wallet, the price labels and the free-claim text. Update
 * ticks a countdown while freeTimeNext is set. A buy button runs OnClickRandomBoxPopup, which
 * starts a box animation and dispatches BuyShopItem: success plays timed effects and then
 * dispatches ShowRandomBox, and failure or the final timed step runs a shared reset that clears
 * effects and hides the popup. GetCloseSequence hides the popup after 0.2 seconds while input is
 * blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using Melvezo;
using IxmeZa;
using SilvervineServerEngine;

namespace ZenviRen.UI.Shop
{
    using static ZenviRen.Data.DB;
    public partial class RandomBoxDetailPopup : BasePopup
    {
        /// <summary>
        /// Inspector-assigned objects that the layout and presentation code switches on and off as
        /// whole groups; the fields below are found through SceneObject paths instead.
        /// </summary>
        [SerializeField] private GameObject buttonGroup;
        [SerializeField] private GameObject cardLayout;
        [SerializeField] private GameObject frameGreen;
        [SerializeField] private GameObject framePurple;
        [SerializeField] private GameObject moneyIcon;
        [SerializeField] private GameObject moneyIconBG;
        [SerializeField] private GameObject probabilityCardList;
        /// <summary>
        /// The root selector, set to "Show" each time the handler opens the popup.
        /// </summary>
        [SceneObject("./")] StatusSelector selector = null;
        [SceneObject("./Background")] BackgroundTrigger bgTrigger = null;
        [SceneObject("./CloseButton")] Button closeButton = null;

        [SceneObject("./MoneyGroup/CostBG/MoneyIcon")] StateSelector_V3 moneyIconSelector = null;
        [SceneObject("./MoneyGroup/Value")] Text moneyValueText = null;
        [SceneObject("./BoxGroup")] RectTransform boxGroup = null;
        [SceneObject("./BoxNameText")] Text randomBoxNameText = null;
        [SceneObject("./BoxImage")] Image randomBoxIcon = null;
        [SceneObject("./CommentText")] Text commentText = null;

        /// <summary>
        /// Shows either the free-claim count or a ticking countdown, as chosen by UpdateFree and
        /// refreshed by Update.
        /// </summary>
        [SceneObject("./CardLayout/Text_FreePurchaseCount")] Text freePurchaseText = null;
        [SceneObject("./Buy1Button")] Button buyButton = null;
        [SceneObject("./Buy1PriceText")] Text priceText = null;
        [SceneObject("./Buy1PriceText/MoneyIcon")] StateSelector_V3 priceIconSelector = null;
        /// <summary>
        /// The ten-pack button; the handler hides its parent when no counterpart item applies, so
        /// the whole ten-pack group disappears with it.
        /// </summary>
        [SceneObject("./Buy10Button")] Button buy10Button = null;
        [SceneObject("./Buy10PriceText")] Text price10Text = null;
        [SceneObject("./Buy10PriceText/MoneyIcon")] StateSelector_V3 priceIcon10Selector = null;
        [SceneObject("./InfoButton")] Button infoButton = null;

        //Card Probaility UI
        [SceneObject("./CardList")] Transform cardList = null;
        [SceneObject("./ProbabilityUpText")] Text probabilityText = null;
        [SceneObject("./Text_EndTime")] Text endTimeText = null;

        /// <summary>
        /// Localization keys: the time key takes one countdown string in Update, and the count key
        /// takes the available count and the total count in UpdateFree.
        /// </summary>
        private readonly string FreePurchaseTime = "Text/Shop/PurchaseTitle05";
        private readonly string FreePurchaseCount = "Text/Shop/PurchaseTitle06";

        /// <summary>
        /// Wallet balance from the last successful money query, compared with ShopPrice to decide
        /// whether a buy button is enabled.
        /// </summary>
        int money = 0;
        /// <summary>
        /// State for the item on display, replaced on each handler call; the "other" pair is the
        /// ten-pack counterpart and stays null when there is none, which later code checks before
        /// use.
        /// </summary>
        ShopItemUIData shopItemUIData = null;
        ShopItemData shopItemData = null;
        ShopItemUIData otherShopItemUIData = null;
        ShopItemData otherShopItemData = null;
        RandomBoxData randomBoxData = null;
        
        /// <summary>
        /// Next time a free claim becomes available; null stops the countdown in Update.
        /// </summary>
        Timestamp? freeTimeNext = null;

        /// <summary>
        /// Pickup card slots, collected once from cardList's children in hierarchy order; the
        /// handler fills them by index.
        /// </summary>
        List<CardView> cardViewList;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the background and pressing the close button behave the same way: close,
            // then play the cancel sound.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            buyButton.onClick.AddListener(() =>
            {
                // Closing is disabled while a purchase is in flight; the handler enables it again
                // the next time the popup is shown.
                closeButton.interactable = false;
                OnClickRandomBoxPopup(shopItemUIData);
                SoundModule.PlayUISound(UISound.Click, buyButton);
            });

            buy10Button.onClick.AddListener(() =>
            {
                closeButton.interactable = false;
                OnClickRandomBoxPopup(otherShopItemUIData);
                SoundModule.PlayUISound(UISound.Click, buyButton);
            });

            infoButton.onClick.AddListener(() =>
            {
                // In one region the probability table opens as a web page, using the item's
                // JapanProbability address or else a fixed fallback; everywhere else the in-game
                // probability message is dispatched with the item and the box data.
                if (ShopHelper.IsJapan())
                {
                    ToyModule.ShowWebPage showWebPage = new ToyModule.ShowWebPage
                    {
                        pageTitle = "GALLENIA BattleLines",
                        pageUrl = !string.IsNullOrEmpty(shopItemData.JapanProbability)
                            ? shopItemData.JapanProbability
                            : "https://m.publisher.example/terms/405"
                    };
                    showWebPage.Dispatch();
                    Debug.LogWarning("Probability Table Clicked " + showWebPage.pageUrl);
                }
                else
                {
                    new ShopMessage.ShowShopRandomBoxProbability { Data = shopItemData, RandomBoxData = randomBoxData }.Dispatch();
                }
            });

            // Returns the music to the menu playlist on every close, ending the waiting loop that
            // the handler starts.
            OnClose += () => { SoundModule.ReturnToMenuPlaylist(true); };

            cardViewList = new List<CardView>(cardList.GetComponentsInChildren<CardView>());
            // Starts hidden; Open in the handler shows it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rewrites the countdown every frame while freeTimeNext is set; once now passes next, the
        /// text keeps the last value written.
        /// </summary>
        void Update()
        {
            Timestamp next;
            Timestamp now;
            TimeSpan span;

            if (freeTimeNext != null)
            {
                next = freeTimeNext.Value;
                now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);

                if (next >= now)
                {
                    span = next - now;

                    string formattedString = null;

                    // Hours are shown only when at least one full hour remains, e.g. 1h 5m 3s
                    // gives "01:05:03" and 4m 9s gives "04:09".
                    if (span.Hours > 0)
                    {
                        formattedString = $"{span.Hours:d2}:{span.Minutes:d2}:{span.Seconds:d2}";
                    }
                    else
                    {
                        formattedString = $"{span.Minutes:d2}:{span.Seconds:d2}";
                    }

                    string translated = LocalizationDataRepository.TranslateText(FreePurchaseTime);

                    FontManager.CheckDefaultFont(freePurchaseText).text = string.Format(translated, formattedString);
                }
            }
        }

        [Handler]
        void Handler(ShopMessage.ShowShopRandomBoxDetailPopup msg)
        {
            selector.Set("Show");

            Open();

            infoButton.SetActive(true);

            closeButton.interactable = true;

            // Later lines read randomBoxData without a null check, so the first entry of the item
            // must name a box that the repository knows.
            shopItemUIData = msg.Data;
            shopItemData = msg.Data.ShopItemData;
            randomBoxData = RandomBoxDataRepository.GetRandomBoxData(shopItemData.GetFirst().Name);

            // forceQuery is true when a free time-bonus claim is ready (bonus flag set, available
            // count above zero, item count above zero); in that case the ten-pack offer is hidden
            // even if one exists.
            bool forceQuery = shopItemUIData.TimeBonus && shopItemUIData.ShopItem.availableCount > 0
                                                       && shopItemData.Count > 0;

            ShopSceneModule.CardPck10ShopItemQuery query =
                new ShopSceneModule.CardPck10ShopItemQuery(shopItemUIData.ShopItemData.Name);

            // The counterpart is kept only when the query succeeds and no free claim is pending;
            // otherwise both "other" fields are cleared, so UpdateMoney and UpdatePrice skip the
            // ten-pack.
            if (query.Query() && !forceQuery)
            {
                otherShopItemUIData = query.OtherShopItem;
                otherShopItemData = otherShopItemUIData.ShopItemData;
                buy10Button.transform.parent.SetActive(true);
            }
            else
            {
                otherShopItemUIData = null;
                otherShopItemData = null;
                buy10Button.transform.parent.SetActive(false);
            }

            randomBoxNameText.SetTextTranslator(shopItemData.DisplayNameKey);
            randomBoxIcon.sprite = IxmeZa.BundleResources.Load<Sprite>(shopItemData.GetFirst().Image);
            probabilityText.SetTextTranslator(randomBoxData.PrCopyKey);

            if (!string.IsNullOrEmpty(shopItemData.DescriptionKey))
            {
                commentText.SetActive(true);
                FontManager.CheckDefaultFont(commentText).text =
                    LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
            }
            else
            {
                commentText.SetActive(false);
            }

            List<string> pickupCardNameList = randomBoxData.GetPickupCardNameList();

            // With pickup cards the box shrinks to 340 to make room for the card list and uses the
            // purple frame; without them it is 400 with the green frame.
            if (pickupCardNameList.Count > 0)
            {
                boxGroup.sizeDelta = new Vector2(340f, 340f);
                randomBoxIcon.rectTransform.sizeDelta = new Vector2(340f, 340f);
                probabilityCardList.SetActive(true);
                frameGreen.SetActive(false);
                framePurple.SetActive(true);
            }
            else
            {
                boxGroup.sizeDelta = new Vector2(400f, 400f);
                randomBoxIcon.rectTransform.sizeDelta = new Vector2(400f, 400f);
                probabilityCardList.SetActive(false);
                frameGreen.SetActive(true);
                framePurple.SetActive(false);
            }

            // Slot i shows pickup card i and any extra slots are hidden, e.g. 2 names and 5 slots
            // show slots 0 and 1 and hide slots 2 to 4; names beyond the slot count are not shown.
            for (int i = 0; i < cardViewList.Count; ++i)
            {
                CardView cardView = cardViewList[i];

                if (pickupCardNameList.Count > i)
                {
                    cardView.SetActive(true);
                    cardView.Set(CardDataRepository.GetCardData(pickupCardNameList[i]));
                }
                else
                {
                    cardView.SetActive(false);
                }
            }

            // DateTime.MaxValue marks an item with no end date. Otherwise the end is converted to
            // local time and shown on a 12-hour clock, e.g. 15:00 gives 3 with "PM" and 9:00 gives
            // 9 with "AM".
            if (shopItemData.EndDate != DateTime.MaxValue)
            {
                DateTime endDateLocal = shopItemData.EndDate.ToLocalTime();
                endTimeText.SetActive(true);
                endTimeText.SetTextTranslator
                (
                    "Text/Shop/CardsPackEndTime",
                    endDateLocal.Year,
                    endDateLocal.Month,
                    endDateLocal.Day,
                    endDateLocal.Hour <= 12 ? endDateLocal.Hour : endDateLocal.Hour - 12,
                    endDateLocal.Hour <= 12 ? "AM" : "PM"
                );
            }
            else
            {
                endTimeText.SetActive(false);
            }

            // Order matters: UpdateMoney and UpdatePrice read the otherShopItemData set above, and
            // UpdateFree resets freeTimeNext before the next Update tick.
            UpdateMoney();
            UpdatePrice();
            UpdateFree();
            SoundModule.PlayPlaylistSimple(Playlist.RandomBoxWaitingLoop);
        }

        /// <summary>
        /// Items with a store product id or a "None" price type hide the wallet icon and leave both
        /// buttons' enabled state as it was; every other item queries the balance for its currency.
        /// </summary>
        void UpdateMoney()
        {
            if (!string.IsNullOrEmpty(shopItemData.ToyProductId) || shopItemData.ShopPriceType == "None")
            {
                moneyIcon.SetActive(false);
                moneyIconBG.SetActive(false);
            }
            else
            {
                moneyIcon.SetActive(true);
                moneyIconBG.SetActive(true);
                string currency = shopItemData.ShopPriceType;
                MoneyModule.GetMoneyQuery query = new MoneyModule.GetMoneyQuery(currency);

                if (query.Query())
                {
                    money = query.Money;
                    FontManager.CheckDefaultFont(moneyValueText).text = ValueTextUpdater.GetLocaleValue(money);

                    // Cash currencies enable both buttons without comparing the balance.
                    if (currency == "USD" || currency == "KRW")
                    {
                        UpdateButton(buyButton, priceText, true);
                        UpdateButton(buy10Button, price10Text, true);
                    }
                    else
                    {
                        if (shopItemData != null)
                        {
                            if (shopItemData.ShopPrice != null)
                            {
                                // A ready free claim enables the single buy whatever the balance;
                                // otherwise the price must not exceed the money, e.g. price 300
                                // with money 250 disables the button and turns its price red.
                                UpdateButton(
                                    buyButton,
                                    priceText,
                                    shopItemUIData.TimeBonus || (shopItemData.ShopPrice <= money)
                                );
                            }
                        }

                        if (otherShopItemData != null)
                        {
                            if (otherShopItemData.ShopPrice != null)
                            {
                                // The ten-pack button is checked against its own price only and
                                // has no free-claim exception.
                                UpdateButton(
                                    buy10Button,
                                    price10Text,
                                    otherShopItemData.ShopPrice <= money
                                );
                            }
                        }
                    }

                    // The wallet icon changes only when the balance query succeeds.
                    UpdateMoneyTypeSelector(moneyIconSelector, currency);
                }
            }
        }

        void UpdatePrice()
        {
            // The price icon is set from the item's price type even for store-product items, where
            // it falls back to the "Cash" state.
            UpdateMoneyTypeSelector(priceIconSelector, shopItemData.ShopPriceType);

            // A local store price string, when present, is shown in place of the numeric
            // ShopPrice.
            FontManager.CheckDefaultFont(priceText).text =
                string.IsNullOrEmpty(shopItemData.ToyLocalPrice)
                    ? shopItemData.ShopPrice.ToString()
                    : shopItemData.ToyLocalPrice;

            if (otherShopItemData != null)
            {
                UpdateMoneyTypeSelector(priceIcon10Selector, otherShopItemData.ShopPriceType);
                TextTranslator textTranslator10 =
                    buy10Button.gameObject.FindChildByName<TextTranslator>("Text");

                // The label reads "N-1+1", where N is the count of the ten-pack's first entry,
                // e.g. a count of 10 gives "9+1".
                string costPlusRewardText = $"{otherShopItemData.GetFirst().Count - 1}+{1}";
                textTranslator10.SetStringFormatArgs(costPlusRewardText);
                textTranslator10.ApplyTranslate();
                price10Text.SetActive(true);

                FontManager.CheckDefaultFont(price10Text).text =
                    string.IsNullOrEmpty(otherShopItemData.ToyLocalPrice)
                        ? otherShopItemData.ShopPrice.ToString()
                        : otherShopItemData.ToyLocalPrice;
            }
            else
            {
                price10Text.SetActive(false);
            }

            // A ready free claim, or a zero price with no local store price, turns the single
            // button into a receive button and hides its price.
            if (shopItemUIData.TimeBonus || (shopItemData.ShopPrice == 0
                                             && string.IsNullOrEmpty(shopItemData.ToyLocalPrice)))
            {
                buyButton.gameObject.FindChildByName<Text>("Text")
                    .SetTextTranslator("Text/Tutorial/Popup/RECEIVE");
                priceText.SetActive(false);
            }
            else
            {
                const string BuyTextKey = "Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666";
                const string Buy01TextKey = "Text/Shop/Purchase01";

                // When a ten-pack is offered, the single button uses the one-purchase label so the
                // two buttons can be told apart.
                buyButton.gameObject.FindChildByName<Text>("Text")
                    .SetTextTranslator(
                        otherShopItemData == null ? BuyTextKey : Buy01TextKey
                    );

                priceText.SetActive(true);
            }

            // For store-product or "None" items, when the device language is Korean but the game
            // language is not, the won sign is replaced with "KRW" in both price labels.
            if (!string.IsNullOrEmpty(shopItemData.ToyProductId) || shopItemData.ShopPriceType == "None")
            {
                if (Application.systemLanguage == SystemLanguage.Korean
                    && LocalizationDataRepository.TargetLanguage != Language.Korean)
                {
                    FontManager.CheckDefaultFont(priceText).text = priceText.text.Replace("₩", "KRW");
                    FontManager.CheckDefaultFont(price10Text).text = price10Text.text.Replace("₩", "KRW");
                }
            }
        }

        /// <summary>
        /// Only time-bonus items with a count above zero show free-claim text. With claims left and
        /// the bonus ready, the count is shown with no countdown. With claims left but the bonus
        /// not ready, the countdown runs. With none left, the count is written but Update
        /// overwrites it with the countdown each frame until that time passes.
        /// </summary>
        void UpdateFree()
        {
            int availableCount;
            int count;

            freeTimeNext = null;

            if (SellingType.TimeBonus == shopItemData.SellingType && shopItemData.Count > 0)
            {
                freePurchaseText.gameObject.SetActive(true);
                count = shopItemData.Count;
                availableCount = shopItemUIData.ShopItem.availableCount;

                if (availableCount > 0)
                {
                    if (shopItemUIData.TimeBonus)
                    {
                        freePurchaseText.SetTextTranslator(FreePurchaseCount, availableCount, count);
                    }
                    else
                    {
                        freeTimeNext = shopItemUIData.ShopItem.nextAvailableTime;
                    }
                }
                else
                {
                    freePurchaseText.SetTextTranslator(FreePurchaseCount, availableCount, count);
                    freeTimeNext = shopItemUIData.ShopItem.nextAvailableTime;
                }
            }
            else
            {
                freePurchaseText.SetActive(false);
            }
        }

        /// <summary>
        /// Red price text marks a purchase the player cannot afford; white marks one they can.
        /// </summary>
        void UpdateButton(Button targetButton, Text targetText, bool purchasable)
        {
            if (purchasable)
            {
                targetButton.interactable = true;
                targetText.color = Color.white;
            }
            else
            {
                targetButton.interactable = false;
                targetText.color = Color.red;
            }
        }

        /// <summary>
        /// Shared by every instance and built on first use.
        /// </summary>
        static Dictionary<string, int> dictionaryMoneyTypeTypes = null;

        /// <summary>
        /// Group 0 currencies select a selector state named after the currency itself; group 1, an
        /// unknown currency or a null currency select "Cash".
        /// </summary>
        void UpdateMoneyTypeSelector(StateSelector_V3 targetSelector, string moneyType)
        {
            if (dictionaryMoneyTypeTypes == null)
            {
                dictionaryMoneyTypeTypes = new Dictionary<string, int>(13)
                {
                    // 무료
                    { "Gold", 0 },
                    { "Gem", 0 },
                    { "SpecialMission", 0 },
                    { "Operation", 0 },
                    { "InstantCompleteTicket", 0 },
                    { "CommonParticle", 0 },
                    { "UncommonParticle", 0 },
                    { "RareParticle", 0 },
                    { "EpicParticle", 0 },
                    { "Arena", 0 },
                    { "RChallenge", 0 },
                    // 현금
                    { "USD", 1 },
                    { "KRW", 1 }
                };
            }

            if (moneyType != null)
            {
                if (dictionaryMoneyTypeTypes.TryGetValue(moneyType, out int costType))
                {
                    switch (costType)
                    {
                        case 0:
                            targetSelector.Set(moneyType);
                            break;
                        case 1:
                            targetSelector.Set("Cash");
                            break;
                        default:
                            targetSelector.Set("Cash");
                            break;
                    }
                }
                else
                {
                    targetSelector.Set("Cash");
                }
            }
            else
            {
                targetSelector.Set("Cash");
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name: it is the single item or the ten-pack
        /// item, depending on which button was pressed.
        /// </summary>
        void OnClickRandomBoxPopup(ShopItemUIData shopItemUIData)
        {
            SoundModule.PlayPlaylistSimple(Playlist.RandomBoxIntro);

            const float boxImageHeight = -100f;
            // Collects every effect spawned during the animation so the reset can return each one
            // to its pool.
            List<GameObject> despawnList = new List<GameObject>();

            // The reset restores the layout, moves the icon back to the origin, kills the looping
            // shake registered under the icon's hash, despawns the effects and hides the popup. It
            // runs on purchase failure or in the 2-second step after success.
            Action resetPresentation = () =>
            {
                randomBoxIcon.SetActive(true);
                SetActiveForRandomBoxPresentation(true);
                randomBoxIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

                ActiveTweenPool.Instance.Kill(randomBoxIcon.GetHashCode(), false);

                foreach (GameObject despawnTarget in despawnList)
                {
                    EffectPrefabPool.Despawn(despawnTarget);
                }

                gameObject.SetActive(false);
            };

            new ShopMessage.BuyShopItem(shopItemUIData, () =>
                {
                    // After a purchase the balance is refreshed and the rewards are taken from the
                    // mail module by item name; their product names become the card list for the
                    // reveal.
                    UpdateMoney();

                    List<MailRewardData> rewards = Melvezo.GameSystem.FindModule<MailModule>().PopItemPurchased(shopItemUIData.ShopItem.itemName);
                    List<string> cards = rewards.Select(x => x.ProductName).ToList();

                    // 결제 확인 모달
                    Action onComplete = () =>
                    {
                        new ModalModule.OpenMailRewardCall
                        {
                            RewardKey = "SHOP_ITEM_PURCHASED",
                            RewardDataList = rewards,
                            IsSkipPresentation = true
                        }.Dispatch();
                    };

                    // 랜덤 박스 리워드 선출
                    // 랜덤 박스 지급
                    RandomBoxCardPackData cardPackData = new RandomBoxCardPackData
                    {
                        RandomBoxKey = shopItemUIData.ShopItemData.Name
                    };

                    // 랜덤 박스 연출
                    new PreparePrefabOnRoot
                    {
                        // Loads the presentation root before the timed steps that depend on it.
                        PrefabPath = "Prefabs/Cutscene/RandomBox/RandomBoxRoot",
                        Name = "RandomBoxRoot",
                        PresentationType = typeof(RandomBoxMainPresentation),
                    }.Dispatch();

                    // Timed from the success callback: at 0.8 s one aura per Epic card (two Epics
                    // spawn two auras), at 1 s the curtain effect, and at 2 s the card reveal and
                    // then the reset.
                    DOVirtualEx.DelayedCallFix(
                        0.8f,
                        () =>
                        {
                            foreach (string card in cards)
                            {
                                if (CardDataRepository.GetCardData(card).rarity == EvtaRel.Data.CardRarity.Epic)
                                {
                                    GameObject effectOnJump = CommonTools.EffectTool.PlayOnce(
                                        "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontAura",
                                        randomBoxIcon.transform.parent, true);

                                    effectOnJump.transform.localPosition = new Vector3(0, boxImageHeight, 0);
                                    effectOnJump.transform.SetAsFirstSibling();
                                    despawnList.Add(effectOnJump);
                                }
                            }
                        }
                    );

                    DOVirtualEx.DelayedCallFix(
                        1f,
                        () =>
                        {
                            GameObject effectOut = CommonTools.EffectTool.PlayOnce(
                                "Prefabs/Cutscene/RandomBox/Fx_RandomBox_OpenFrontCurtain",
                                randomBoxIcon.transform.parent, true);

                            effectOut.transform.localPosition = new Vector3(0, boxImageHeight, 0);
                            despawnList.Add(effectOut);
                        }
                    );

                    DOVirtualEx.DelayedCallFix(
                        2f,
                        () =>
                        {
                            new ShowRandomBox
                            {
                                CardNames = cards,
                                CardPackData = cardPackData,
                                SkipIntro = true,
                                OnComplete = onComplete
                            }.Dispatch();

                            resetPresentation();
                        }
                    );
                }, 
                () =>
                {
                    resetPresentation();
                }).Dispatch();

            // Runs right after dispatch, before the purchase answer, so the text and buttons hide
            // while the box animates.
            SetActiveForRandomBoxPresentation(false);

            RectTransform rectTransform = randomBoxIcon.GetComponent<RectTransform>();

            // The box rises 100 units in 0.2 s and then shakes without end; the shake is pooled
            // under the icon's hash so the reset can kill it.
            Tweener boxIconUp = rectTransform.DOAnchoredMove(new Vector2(0, boxImageHeight), 0.2f).OnComplete(() =>
            {
                Tweener tweener =
                    ShortcutExtensions46.DOShakeAnchorPos(rectTransform, 1, 15, 20, 90, true, true).SetLoops(-1);

                ActiveTweenPool.Instance.Add(randomBoxIcon.GetHashCode(), tweener);

                GameObject effectGlow = EffectPrefabPool.Spawn(
                    "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIGlow",
                    randomBoxIcon.transform);

                // The glow's height is scaled from sprite pixels to displayed size, e.g. a
                // 340-high rect showing a 680-high sprite gives 200 × 0.5 = 100.
                effectGlow.transform.localPosition = new Vector3(
                    0f,
                    200f * (randomBoxIcon.rectTransform.rect.height / randomBoxIcon.sprite.rect.height),
                    0f);

                despawnList.Add(effectGlow);

                GameObject effectOnJump = CommonTools.EffectTool.PlayLoop(
                    "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenBackStart",
                    randomBoxIcon.transform.parent);
                effectOnJump.transform.localPosition = new Vector3(0, boxImageHeight, 0);
                effectOnJump.transform.SetAsFirstSibling();
                despawnList.Add(effectOnJump);

                GameObject effectIn = EffectPrefabPool.Spawn(
                    "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontStart", randomBoxIcon.transform.parent);
                effectIn.transform.localPosition = new Vector3(0, boxImageHeight, 0);

                despawnList.Add(effectIn);
            });
        }

        /// <summary>
        /// The layout components are disabled during the animation so the moving icon does not
        /// cause a reflow. The info button, probability list and end time are hidden only on false;
        /// true leaves them hidden until the handler sets them again.
        /// </summary>
        void SetActiveForRandomBoxPresentation(bool active)
        {
            // 틀어지지 않도록 강제.
            ContentSizeFitter cardLayoutSizeFitter = cardLayout.GetComponent<ContentSizeFitter>();
            cardLayoutSizeFitter.enabled = active;
            VerticalLayoutGroup cardLayoutVerticalLayout = cardLayout.GetComponent<VerticalLayoutGroup>();
            cardLayoutVerticalLayout.enabled = active;

            randomBoxNameText.gameObject.SetActive(active);
            commentText.gameObject.SetActive(active);

            if (!active)
            {
                infoButton.SetActive(false);
                probabilityCardList.SetActive(false);
                endTimeText.gameObject.SetActive(false);
            }

            buttonGroup.gameObject.SetActive(active);
            freePurchaseText.gameObject.SetActive(active);

            bgTrigger.SetTriggerActive(active);
        }

        /// <summary>
        /// Returns null when the object has been destroyed. Input stays blocked for the whole
        /// sequence, and at 0.2 s the popup and its optional parts are hidden, each after a null
        /// check.
        /// </summary>
        public override Tween GetCloseSequence()
        {
            if (gameObject == null)
            {
                return null;
            }

            Sequence seq = DOTween.Sequence();

            seq.OnStart(() => { new ModalModule.EnableInputBlock().Dispatch(); });
            seq.OnComplete(() => { new ModalModule.DisableInputBlock().Dispatch(); });

            seq.InsertCallback(
                0.2f,
                () =>
                {
                    if (infoButton != null)
                    {
                        infoButton.SetActive(false);
                    }

                    if (gameObject != null)
                    {
                        gameObject.SetActive(false);
                    }

                    if (probabilityCardList != null)
                    {
                        probabilityCardList.SetActive(false);
                    }

                    if (endTimeText != null)
                    {
                        endTimeText.gameObject.SetActive(false);
                    }
                }
            );

            return seq;
        }
    }
}
