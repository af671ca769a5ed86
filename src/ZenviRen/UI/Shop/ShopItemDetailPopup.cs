/*
 * Shows a detail popup for one shop item and starts its purchase. Each of the five show handlers
 * receives a message for one kind of item: a single card, a sample deck, a currency bundle, a
 * subscription or a special-offer bundle. A handler sets `type` and the selector states, opens the
 * popup, copies the item into `shopItemData` and reads the balance into `money` through
 * UpdateMoney. It then fills its own widgets and rewires the buy button. Every handler then calls
 * UpdateButtonState, UpdateJapanButton and UpdatePriceDisplay in that order, so the icon and label
 * choices made by UpdatePriceDisplay are the final ones.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using static ZenviRen.UI.Shop.ShopMessage;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using NPA;
using Sirenix.OdinInspector;
using SilvervineServerEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.Modal;
using ZenviRen.Sound;

namespace ZenviRen.UI.Shop
{
	using static ZenviRen.Data.DB;
	using CardData = EvtaRel.Data.CardData;
	using CardType = EvtaRel.Data.CardType;
	public partial class ShopItemDetailPopup : BasePopup
	{
		/// <summary>
		/// These objects are toggled by UpdatePriceDisplay. The first icon and its background are
		/// on by default, the second icon appears only for a second currency, and all three are off
		/// for store-priced or "None"-priced items.
		/// </summary>
		[SerializeField] private GameObject moneyIcon;
		[SerializeField] private GameObject moneyIcon2;
		[SerializeField] private GameObject moneyIconBG;
		/// <summary>
		/// Group that holds the two payment-law buttons. UpdateJapanButton shows it only when
		/// ShopHelper.IsJapan() is true.
		/// </summary>
		[SerializeField] private GameObject payermentServiceAct;
		/// <summary>
		/// Item kinds. Each handler passes the member name to selector.Set as a state name, so the
		/// names must match the selector's states. GetOpenSequence also switches on this value.
		/// </summary>
		public enum Type
		{
			Card,
			Deck,
			SpecialOffers,
			Etc
		}

		/// <summary>
		/// Root selector. It receives the Type name, "Show", and one of the two
		/// withdrawal-description states.
		/// </summary>
		[SceneObject("./")]
		private StatusSelector selector;

		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;

		[SceneObject("./MoneyGroup/CostBG/MoneyIcon")]
		private StateSelector_V3 moneyIconSelector;

		[SceneObject("./MoneyGroup/Value")]
		private Text moneyValueText;

		[SceneObject("./MoneyGroup2/CostBG/MoneyIcon")]
		private StateSelector_V3 moneyIcon2Selector;

		[SceneObject("./MoneyGroup2/Value")]
		private Text moneyValue2Text;

		[SceneObject("./CloseButton")]
		private Button closeButton;

		[SceneObject("./CARD_Detail")]
		private CardViewLayout card;

		[SceneObject("./CardCountText")]
		private Text countText;

		[SceneObject("./CommentText")]
		private Text commentText;

		[SceneObject("./BuyButton")]
		private Button buyButton;

		[SceneObject("./InfoButton")]
		private Button infoButton;

		/// <summary>
		/// The same object is bound twice: as a bar for its fill value and, below, as a selector
		/// for its Upgradeable/UnUpgradeable and gauge-text states.
		/// </summary>
		[SceneObject("./UpgradeGauge")]
		private MVProgressBar progressBar;

		[SceneObject("./UpgradeGauge")]
		private StatusSelector upgradeSelector;

		[SceneObject("./UpgradeGauge/Text")]
		private Text upgradeCountText;

		[SceneObject("./PriceText")]
		private Text priceText;

		[SceneObject("./PriceText/MoneyIcon")]
		private StateSelector_V3 priceIconSelector;

		[SceneObject("./BoxImage")]
		private Image boxImage;

		[SceneObject("./BoxNameText")]
		private Text boxNameText;

		[SceneObject("./TitleText")]
		private Text deckNameText;

		[SceneObject("./DeckCardList")]
		private Transform cardListRoot;

		[SceneObject("./FlowText")]
		private FlowText flowText;

		[SceneObject("./Root/BackGroup")]
		private StatusSelector backGroupStatusSelector;

		[SceneObject("./BoxGroup/BoxNumberText")]
		private Text productCountText;

		[SceneObject("./BoxGroup/BoxBonusNumberText")]
		private Text bonusProductCountText;

		[SceneObject("./CardLayout/Text_FreePurchaseCount")]
		private Text freePurchaseText;

		[SceneObject("./CardLayout/Deck/SubText")]
		private Text subText;

		[SceneObject("./SpecialOffersGroup/BoxNameText")]
		private Text spOffersNameText;

		[SceneObject("./SpecialOffersGroup/SubText")]
		private Text spOffersSubText;

		[SceneObject("./SpecialOffersGroup/ProductGroup")]
		private Transform spOffersProductGroup;

		[SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_FundSettlementLaw")]
		private Button fundSettlementLawButton;

		[SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_SpecifiedCommercialLaw")]
		private Button specifiedCommericalLawButton;

		[SceneObject("./Text_WithdrawalDesc")]
		private Button withDrawalDescButton;

		/// <summary>
		/// Player balance in the item's price currency. UpdateMoney writes it only when its query
		/// succeeds, and the handlers' affordability checks read it right after UpdateMoney runs.
		/// </summary>
		private int money;

		/// <summary>
		/// Set by InitializeValue at the start of each handler. The buy listeners read it when
		/// clicked, so it always refers to the item shown last.
		/// </summary>
		private ShopItemData shopItemData;

		/// <summary>
		/// Filled once in Awake from cardListRoot's children. The Deck handler reuses these views,
		/// and OnHandle searches them.
		/// </summary>
		private List<CardViewImage> deckCardList;

		[ShowInInspector]
		private Type type;

		/// <summary>
		/// Localization key. Its translation is used as a format string that receives the
		/// remaining-time text as its single argument.
		/// </summary>
		private const string FreePurchaseTime = "Text/ShopScene/Root/ShopCanvas/ShopItem_CardPack/FreePurchaseTime/FDA1962C";

		/// <summary>
		/// Countdown target for Update. While this is null, Update does nothing.
		/// </summary>
		private Timestamp? freeTimeNext;

		/// <summary>
		/// Name of the show message that last opened the popup. Each handler sets it, and the
		/// inspector shows it.
		/// </summary>
		[ShowInInspector]
		private string popupType;

		/// <summary>
		/// A message type with no payload.
		/// </summary>
		public class CardPackEndCall : MessageBase
		{
			public CardPackEndCall()
			{
			}
		}

		/// <summary>
		/// Runs once. It wires the listeners that do not depend on the item, caches the deck card
		/// views, and leaves the popup hidden until a handler calls Open.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// Tapping the background and pressing the close button behave the same way: close with
			// the cancel sound.
			bgTrigger.AddListener(() =>
			{
				Close();
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Cancel);
			});

            closeButton.onClick.AddListener(() =>
            {
                Close();
                ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Cancel);
            });

            // Opens the withdrawal description page through NPAccount.ShowWeb with an empty title.
            withDrawalDescButton.onClick.AddListener(delegate
			{
				ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Confirm);
				NPAccount.Instance.ShowWeb(string.Empty, "http://m.publisher.example/terms/60");
			});
			// The views are cached only here, so card views added under cardListRoot later are not
			// included.
			deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());
			// The click handler reads the card info from the clicked view at click time. It
			// therefore uses whatever the special-offer handler last assigned to that slot, and
			// the detail popup opens at that level with upgrade info.
			CardView[] offerCardViews = spOffersProductGroup.GetComponentsInChildren<CardView>();
			for (int i = 0; i < offerCardViews.Length; i++)
			{
				CardView offerCardView = offerCardViews[i];
				offerCardView.GetComponent<ShowDetailCardPointerHandler>().OnClick = delegate (CardView clickedCardView)
				{
					CardInfo cardInfo = clickedCardView.GetCardInfo();
					ZenviRen.UI.Modal.ModalModule.OpenDetailCardPopup openDetailCardPopup = new ZenviRen.UI.Modal.ModalModule.OpenDetailCardPopup();
					openDetailCardPopup.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
					openDetailCardPopup.Level = cardInfo.Level;
					openDetailCardPopup.SetupUpgrade = true;
					openDetailCardPopup.Dispatch();
				};
			}
			base.gameObject.SetActive(false);
			// Every close, by any path that raises OnClose, switches the music back to the menu
			// playlist.
			OnClose += delegate
			{
				SoundModule.ReturnToMenuPlaylist(true);
			};
		}

		/// <summary>
		/// Per-frame countdown for the free-purchase label. It runs only while freeTimeNext is set.
		/// </summary>
		private void Update()
		{
			if (!freeTimeNext.HasValue)
			{
				return;
			}
			Timestamp freeTime = freeTimeNext.Value;
			Timestamp now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
			// Once the target time has passed, the label is no longer rewritten and keeps its last
			// text.
			if (!(freeTime >= now))
			{
				return;
			}
			TimeSpan timeSpan = freeTime - now;
			// The hours field appears only when it is nonzero. For example, 1 h 5 m 3 s gives
			// "01:05:03", and 0 h 4 m 9 s gives "04:09".
			string remainingText = ((timeSpan.Hours > 0) ? $"{timeSpan.Hours:d2}:{timeSpan.Minutes:d2}:{timeSpan.Seconds:d2}" : $"{timeSpan.Minutes:d2}:{timeSpan.Seconds:d2}");
			FontManager.CheckDefaultFont(freePurchaseText).text = string.Format(LocalizationDataRepository.TranslateText(FreePurchaseTime), remainingText);
		}

		private void InitializeValue(ShopItemUIData data)
		{
			shopItemData = data.ShopItemData;
		}

		/// <summary>
		/// Queries the balance only for items priced in an in-game currency. Store products
		/// (ToyProductId set) and "None"-priced items return early and leave `money` unchanged.
		/// </summary>
		private void UpdateMoney()
		{
			string priceType = shopItemData.ShopPriceType;
			if (shopItemData.ToyProductId.IsNullOrEmpty())
			{
				if (priceType == "None")
				{
					return;
				}
			}
			else
			{
				return;
			}
			MoneyModule.GetMoneyQuery getMoneyQuery = new MoneyModule.GetMoneyQuery(priceType);
			if (getMoneyQuery.Query())
			{
				money = getMoneyQuery.Money;
				FontManager.CheckDefaultFont(moneyValueText).text = ValueTextUpdater.GetLocaleValue(money);
				if (shopItemData != null && shopItemData.ShopPrice.HasValue)
				{
					// The button state is set only when a price exists. For example, a balance of
					// 300 against a price of 500 gives false, so the button is disabled and the
					// price turns red.
					UpdateButtonState(money >= shopItemData.ShopPrice);
				}
				// These icons are overwritten later by UpdatePriceDisplay, which every handler
				// calls afterwards.
				moneyIconSelector.Set(priceType);
				priceIconSelector.Set(priceType);
			}
		}

		private void UpdatePriceDisplay(ShopItemData shopItemData, bool isFree)
		{
			// The free-purchase countdown label is always hidden here, whatever the item.
			freePurchaseText.SetActive(false);
			// The price is hidden when the item is free through a time bonus, or when it costs 0
			// and has no store price.
			if (isFree || (shopItemData.ToyLocalPrice.IsNullOrEmpty() && shopItemData.ShopPrice == 0))
			{
				priceText.SetActive(false);
			}
			else
			{
				priceText.SetActive(true);
			}
			// A store-localized price string wins over the numeric in-game price.
			if (!shopItemData.ToyLocalPrice.IsNullOrEmpty())
			{
				FontManager.CheckDefaultFont(priceText).text = shopItemData.ToyLocalPrice;
			}
			else
			{
				FontManager.CheckDefaultFont(priceText).text = shopItemData.ShopPrice.ToString();
			}
			// The popup is reused, so the icons are reset to their defaults before each item's
			// checks.
			moneyIcon.SetActive(true);
			moneyIcon2.SetActive(false);
			moneyIconBG.SetActive(true);
			string priceType = shopItemData.ShopPriceType;
			bool isMoneyType = false;
			if (priceType != null)
			{
				// A value of 0 marks an in-game currency that has its own icon. USD and KRW (value
				// 1), and any type not listed, fall through to the "Cash" icon. For example, "Gem"
				// shows the Gem icon, while "KRW" shows Cash.
				Dictionary<string, int> moneyKindByType = new Dictionary<string, int>(13)
				{
					{
						"Gold",
						0
					},
					{
						"Gem",
						0
					},
					{
						"InstantCompleteTicket",
						0
					},
					{
						"SpecialMission",
						0
					},
					{
						"CommonParticle",
						0
					},
					{
						"UncommonParticle",
						0
					},
					{
						"RareParticle",
						0
					},
					{
						"EpicParticle",
						0
					},
					{
						"Arena",
						0
					},
					{
						"RChallenge",
						0
					},
					{
						"USD",
						1
					},
					{
						"KRW",
						1
					},
					{
						"Operation",
						0
					}
				};
				int value;
				isMoneyType = moneyKindByType.TryGetValue(priceType, out value) && value == 0;
			}
			if (isMoneyType)
			{
				moneyIconSelector.Set(shopItemData.ShopPriceType);
				priceIconSelector.Set(shopItemData.ShopPriceType);
			}
			else
			{
				moneyIconSelector.Set("Cash");
				priceIconSelector.Set("Cash");
			}
			// When the first product is a currency other than the one paid with, for example Gold
			// bought with Gem, the player's current holding of the product currency is shown. It
			// appears beside the second icon, and the shared background is hidden.
			ProductData first = shopItemData.GetFirst();
			if (first.Type == ProductType.Money && shopItemData.ShopPriceType != first.Name)
			{
				MoneyModule.GetMoneyQuery getMoneyQuery = new MoneyModule.GetMoneyQuery(first.Name);
				if (getMoneyQuery.Query())
				{
					moneyIcon2.SetActive(true);
					moneyIcon2Selector.Set(first.Name);
					FontManager.CheckDefaultFont(moneyValue2Text).text = getMoneyQuery.Money.ToString();
					moneyIconBG.SetActive(false);
				}
			}
			// Free items get the receive label on the buy button, and all others get the buy
			// label. The condition matches the one that hides the price above.
			if (isFree || (shopItemData.ShopPrice == 0 && shopItemData.ToyLocalPrice.IsNullOrEmpty()))
			{
				buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/Tutorial/Popup/RECEIVE");
			}
			else
			{
				buyButton.gameObject.FindChildByName<Text>("Text").SetTextTranslator("Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666");
			}
			// Store-billed and "None"-priced items show no currency icons at all.
			if (!shopItemData.ToyProductId.IsNullOrEmpty() || shopItemData.ShopPriceType == "None")
			{
				moneyIcon.SetActive(false);
				moneyIcon2.SetActive(false);
				moneyIconBG.SetActive(false);
				// On a Korean-language device running another game language, the won sign is
				// spelled out. For example, "₩1,200" becomes "KRW1,200".
				if (Application.systemLanguage == SystemLanguage.Korean && LocalizationDataRepository.TargetLanguage != Language.Korean)
				{
					Text priceLabel = FontManager.CheckDefaultFont(priceText);
					priceLabel.text = priceText.text.Replace("₩", "KRW");
				}
				// The withdrawal description appears only in Korea and only for items that are not
				// free. Every other case hides it.
				selector.Set((ZenviRen.UI.Shop.ShopHelper.IsKorea() && !isFree) ? "ShowWithdrawalDescOn" : "HiddenWithdrawalDesc");
			}
			else
			{
				selector.Set("HiddenWithdrawalDesc");
			}
		}

		/// <summary>
		/// Keeps the button state and the price colour in step: disabled with red text, or enabled
		/// with white text.
		/// </summary>
		private void UpdateButtonState(bool availableCondition)
		{
			if (!availableCondition)
			{
				buyButton.interactable = false;
				priceText.color = Color.red;
			}
			else
			{
				buyButton.interactable = true;
				priceText.color = Color.white;
			}
		}

		/// <summary>
		/// Outside Japan, the group and both buttons are hidden and their listeners cleared. In
		/// Japan, each button appears only when its ShopItemData flag is true.
		/// </summary>
		private void UpdateJapanButton(ShopItemData shopItemData)
		{
			bool showPaymentServiceButton = ZenviRen.UI.Shop.ShopHelper.IsJapan();
			if (!showPaymentServiceButton)
			{
				payermentServiceAct.SetActive(false);
				fundSettlementLawButton.onClick.RemoveAllListeners();
				fundSettlementLawButton.SetActive(false);
				specifiedCommericalLawButton.onClick.RemoveAllListeners();
				specifiedCommericalLawButton.SetActive(false);
			}
			if (showPaymentServiceButton)
			{
				payermentServiceAct.SetActive(true);
				if (shopItemData.FundSettlementLaw())
				{
					fundSettlementLawButton.SetActive(true);
					// Listeners are cleared before adding, so reopening the popup does not stack
					// several page openers on one button.
					fundSettlementLawButton.onClick.RemoveAllListeners();
					fundSettlementLawButton.onClick.AddListener(delegate
					{
						UnityEngine.Debug.LogWarning("fundSettlementLawButton");
						new global::Melvezo.ToyModule.ShowWebPage
						{
							pageTitle = "資金決済法に基づく情報提供",
							pageUrl = "https://m.publisher.example/terms/402"
						}.Dispatch();
					});
				}
				else
				{
					fundSettlementLawButton.SetActive(false);
					fundSettlementLawButton.onClick.RemoveAllListeners();
				}
				if (shopItemData.SpecifiedCommercialLaw())
				{
					specifiedCommericalLawButton.SetActive(true);
					specifiedCommericalLawButton.onClick.RemoveAllListeners();
					specifiedCommericalLawButton.onClick.AddListener(delegate
					{
						// The page is chosen by build platform: Android and iOS each have their
						// own page, and any other platform gets an empty URL.
						string pageUrl = ((!UnityPlatform.IsForAndroid) ? (UnityPlatform.IsForIOS ? "https://m.publisher.example/terms/404" : string.Empty) : "https://m.publisher.example/terms/403");
						UnityEngine.Debug.LogWarning("specifiedCommericalLawButton");
						new global::Melvezo.ToyModule.ShowWebPage
						{
							pageTitle = "特定商取引に基づく表記",
							pageUrl = pageUrl
						}.Dispatch();
					});
				}
				else
				{
					specifiedCommericalLawButton.SetActive(false);
					specifiedCommericalLawButton.onClick.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// Single-card item. The level gauge and the card view reflect the player's own copy of the
		/// card.
		/// </summary>
		[Handler]
		private void Handler(ShowShopDetailCardPopup msg)
		{
			type = Type.Card;
			popupType = "ShowShopDetailCardPopup";
			selector.Set(type.ToString());
			selector.Set("Show");
			Open();
			closeButton.interactable = true;
			// Old listeners are removed because the popup is reused across items.
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate
			{
				// The listener removes itself and the close button is locked, so repeated taps
				// cannot dispatch a second purchase before the popup hides.
				buyButton.onClick.RemoveAllListeners();
				closeButton.interactable = false;
				new BuyShopItem(msg.Data).Dispatch();
				base.gameObject.SetActive(false);
			});
			InitializeValue(msg.Data);
			UpdateMoney();
			// Each parcelInput row is a string array. The first row whose element [0] is "card"
			// supplies the name at [1] and the amount at [2]. If there is no such row, the method
			// logs and returns after the popup is already open and the buy listener attached.
			string[] cardEntry = msg.Data.ShopItem.parcelInput.Data.FirstOrDefault((string[] x) => x[0] == "card");
			if (cardEntry == null)
			{
				UnityEngine.Debug.LogError("<UI> 카드가 없는 상품을 ShopItem_card에 넣었습니다. Name: " + msg.Data.ShopItemData.Name);
				return;
			}
			string cardName = cardEntry[1];
			string amountText = cardEntry[2];
			CardData cardData = CardDataRepository.GetCardData(cardName);
			// These defaults describe an unowned card: level 1, none held, and the level-1
			// requirement.
			int cardLevel = 1;
			int heldCount = 0;
			int requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);
			CardModule cardModule = Melvezo.GameSystem.FindModule<CardModule>();
			if (cardModule != null)
			{
				CardRow cardRow = cardModule.GetCard(cardName);
				if (cardRow != null)
				{
					cardLevel = cardRow.level;
					heldCount = cardRow.extra;
					requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardLevel);
					// At level 1, both counts go up by one. For example, extra 2 with a
					// requirement of 4 shows "3/5". This also means an owned level-1 card never
					// has a held count of 0.
					if (cardLevel == 1)
					{
						heldCount++;
						requiredCount++;
					}
				}
			}
			// Because of that increment, this branch is reached only when the card module is
			// missing or the card is not owned.
			if (cardLevel == 1 && heldCount == 0)
			{
				upgradeSelector.Set("UnUpgradeable");
				upgradeSelector.Set("HideGaugeText");
				FontManager.CheckDefaultFont(upgradeCountText).text = LocalizationDataRepository.TranslateText("Text/NotHolding");
				progressBar.Value = 0f;
			}
			else if (requiredCount > 1)
			{
				// When the requirement is above 1, the gauge shows a ratio. For example, 3/5 fills
				// the bar to 0.6, and the state is Upgradeable only when held ≥ required.
				bool upgradeable = heldCount >= requiredCount;
				upgradeSelector.Set(upgradeable ? "Upgradeable" : "UnUpgradeable");
				upgradeSelector.Set("ShowGaugeText");
				FontManager.CheckDefaultFont(upgradeCountText).text = (heldCount + "/" + requiredCount);
				progressBar.Value = (float)heldCount / (float)requiredCount;
			}
			else
			{
				// When the requirement is 1 or less, the gauge shows "+n" and the bar value is the
				// count itself. For example, 2 held shows "+2" with a value of 2.
				upgradeSelector.Set("UnUpgradeable");
				upgradeSelector.Set("ShowGaugeText");
				FontManager.CheckDefaultFont(upgradeCountText).text = ((heldCount > 0) ? "+" : string.Empty) + heldCount;
				progressBar.Value = heldCount;
			}
			card.Set(cardData, cardLevel, 0);
			FontManager.CheckDefaultFont(countText).text = amountText.ToString();
			if (!shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(true);
				FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}
			bool timeBonus = msg.Data.TimeBonus;
			// A time bonus makes the card affordable. Otherwise a price must exist and the balance
			// must cover it. Unlike the other handlers, this one has no store-product branch.
			bool availableCondition = timeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice);
			UpdateButtonState(availableCondition);
			UpdateJapanButton(shopItemData);
			// The time bonus is passed as isFree, which hides the price and switches the label to
			// receive.
			UpdatePriceDisplay(shopItemData, timeBonus);
			// Stop comes first so a summary from the previous card stops scrolling. Event cards
			// get no summary.
			flowText.Stop();
			if (cardData.cardType != CardType.EventCard)
			{
				flowText.Init(LocalizationDataRepository.TranslateText(cardData.summaryKey));
				flowText.Play();
			}
			backGroupStatusSelector.Set("Card");
		}

		/// <summary>
		/// Sample-deck item. It shows the deck's name and cards, and routes the purchase to the
		/// store or to the in-game purchase message.
		/// </summary>
		[Handler]
		private void Handler(ShowShopDeckDetailPopup msg)
		{
			type = Type.Deck;
			popupType = "ShowShopDeckDetailPopup";
			selector.Set(type.ToString());
			selector.Set("Show");
			Open();
			InitializeValue(msg.Data);
			UpdateMoney();
			SampleDeckData sampleDeckData = InitialDeckDataRepository.Get(msg.DeckName);
			deckNameText.SetTextTranslator(sampleDeckData.DisplayNameKey);
			// Deck card names are mapped, in order, to CardData from the repository.
			List<CardData> list = Enumerable.ToList(Enumerable.Select(sampleDeckData.Cards, (string x) => CardDataRepository.GetCardData(x)));
			int cardIndex = 0;
			int count = list.Count;
			// The fixed pool of views is filled in order at level 1, and the rest are hidden. For
			// example, 8 views and 5 cards leave 3 hidden. Cards beyond the number of views are
			// not shown.
			using (List<CardViewImage>.Enumerator enumerator = deckCardList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CardViewImage current = enumerator.Current;
					if (cardIndex < count)
					{
						current.SetActive(true);
						current.Set(list[cardIndex], 1, 0);
					}
					else
					{
						current.SetActive(false);
					}
					cardIndex++;
				}
			}
			closeButton.interactable = true;
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate
			{
				buyButton.onClick.RemoveAllListeners();
				closeButton.interactable = false;
				// A store product with a local price goes to the billing policy check. One without
				// a local price dispatches a test purchase only when TestingModule is enabled,
				// otherwise nothing. Non-store items dispatch BuyShopItem, and the popup hides in
				// every case.
				if (!shopItemData.ToyProductId.IsNullOrEmpty())
				{
					if (shopItemData.ToyLocalPrice != null)
					{
						global::Melvezo.ToyModule.CheckBillingPolicy checkBillingPolicy = new global::Melvezo.ToyModule.CheckBillingPolicy();
						checkBillingPolicy.productId = shopItemData.ToyProductId;
						checkBillingPolicy.itemLocalName = shopItemData.Name;
						checkBillingPolicy.itemLocalPrice = shopItemData.ToyLocalPrice;
						checkBillingPolicy.Dispatch();
					}
					else if (FeatureMatrix.Get("TestingModule") == FeatureOption.Enable)
					{
						ZenviRen.TestingModule.InAppPurchase inAppPurchase = new ZenviRen.TestingModule.InAppPurchase();
						inAppPurchase.productId = shopItemData.ToyProductId;
						inAppPurchase.Dispatch();
					}
				}
				else
				{
					new BuyShopItem(msg.Data).Dispatch();
				}
				base.gameObject.SetActive(false);
			});
			if (!shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(true);
				FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}
			bool timeBonus = msg.Data.TimeBonus;
			// Store products are always purchasable here, because their price is paid outside the
			// in-game balance.
			if (!shopItemData.ToyProductId.IsNullOrEmpty())
			{
				UpdateButtonState(availableCondition: true);
			}
			else
			{
				bool availableCondition = timeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice);
				UpdateButtonState(availableCondition);
			}
			UpdateJapanButton(shopItemData);
			infoButton.SetActive(false);
			UpdatePriceDisplay(shopItemData, timeBonus);
			// The sub text is read from the message's item data and hidden when its key is empty.
			if (!msg.Data.ShopItemData.SubTextKey.IsNullOrEmpty())
			{
				subText.SetActive(true);
				subText.SetTextTranslator(msg.Data.ShopItemData.SubTextKey);
			}
			else
			{
				subText.SetActive(false);
			}
			backGroupStatusSelector.Set("Card");
		}

		/// <summary>
		/// Currency or other bundle item. It shows the box image and name, and product counts whose
		/// layout depends on region.
		/// </summary>
		[Handler]
		private void Handler(ShowShopMoneyDetailPopup msg)
		{
			type = Type.Etc;
			popupType = "ShowShopMoneyDetailPopup";
			selector.Set(type.ToString());
			selector.Set("Show");
			Open();
			InitializeValue(msg.Data);
			UpdateMoney();
			ProductData first = shopItemData.GetFirst();
			// Exactly two products means the second is treated as a bonus. Any other count means
			// there is no bonus.
			ProductData productData = ((shopItemData.ProductDatas.Count != 2) ? null : shopItemData.ProductDatas[1]);
			boxNameText.SetTextTranslator(shopItemData.DisplayNameKey);
			boxImage.sprite = BundleResources.Load<Sprite>(first.Image);
			closeButton.interactable = true;
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate
			{
				buyButton.onClick.RemoveAllListeners();
				closeButton.interactable = false;
				if (!shopItemData.ToyProductId.IsNullOrEmpty())
				{
					if (shopItemData.ToyLocalPrice != null)
					{
						global::Melvezo.ToyModule.CheckBillingPolicy checkBillingPolicy = new global::Melvezo.ToyModule.CheckBillingPolicy();
						checkBillingPolicy.productId = shopItemData.ToyProductId;
						checkBillingPolicy.itemLocalName = shopItemData.Name;
						checkBillingPolicy.itemLocalPrice = shopItemData.ToyLocalPrice;
						checkBillingPolicy.Dispatch();
					}
					else if (FeatureMatrix.Get("TestingModule") == FeatureOption.Enable)
					{
						ZenviRen.TestingModule.InAppPurchase inAppPurchase = new ZenviRen.TestingModule.InAppPurchase();
						inAppPurchase.productId = shopItemData.ToyProductId;
						inAppPurchase.Dispatch();
					}
				}
				else
				{
					new BuyShopItem(msg.Data).Dispatch();
				}
				base.gameObject.SetActive(false);
			});
			// Outside Japan, the counts are combined: 100 plus a bonus of 20 shows "120" with no
			// bonus line. In Japan, it shows "100" and a separate "+<Bonus> 20" line.
			if (!ZenviRen.UI.Shop.ShopHelper.IsJapan())
			{
				int totalCount = first.Count;
				if (productData != null)
				{
					totalCount += productData.Count;
				}
				if (totalCount > 0)
				{
					productCountText.gameObject.SetActive(true);
					FontManager.CheckDefaultFont(productCountText).text = totalCount.ToString();
				}
				else
				{
					productCountText.gameObject.SetActive(false);
				}
				bonusProductCountText.gameObject.SetActive(false);
			}
			else
			{
				if (first.Count > 0)
				{
					productCountText.gameObject.SetActive(true);
					FontManager.CheckDefaultFont(productCountText).text = first.Count.ToString();
				}
				else
				{
					productCountText.gameObject.SetActive(false);
				}
				// The bonus line appears only when a bonus product exists and has a positive
				// count.
				if (productData != null && productData.Count > 0)
				{
					bonusProductCountText.gameObject.SetActive(true);
					FontManager.CheckDefaultFont(bonusProductCountText).text = "+" + LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus") + " " + productData.Count;
				}
				else
				{
					bonusProductCountText.gameObject.SetActive(false);
				}
			}
			if (!shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(true);
				FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}
			bool timeBonus = msg.Data.TimeBonus;
			if (!shopItemData.ToyProductId.IsNullOrEmpty())
			{
				UpdateButtonState(availableCondition: true);
			}
			else
			{
				bool availableCondition = timeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice);
				UpdateButtonState(availableCondition);
			}
			UpdateJapanButton(shopItemData);
			infoButton.SetActive(false);
			UpdatePriceDisplay(shopItemData, timeBonus);
			backGroupStatusSelector.Set("Normal");
		}

		/// <summary>
		/// Subscription item. It follows the bundle flow without product counts, and its background
		/// state is also "Normal".
		/// </summary>
		[Handler]
		private void Handler(ShowSubscriptionDetailPopup msg)
		{
			type = Type.Etc;
			popupType = "ShowShopSubscriptionDetailPopup";
			selector.Set(type.ToString());
			selector.Set("Show");
			Open();
			InitializeValue(msg.Data);
			UpdateMoney();
			ProductData first = shopItemData.GetFirst();
			boxNameText.SetTextTranslator(shopItemData.DisplayNameKey);
			boxImage.sprite = BundleResources.Load<Sprite>(first.Image);
			closeButton.interactable = true;
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate
			{
				buyButton.onClick.RemoveAllListeners();
				closeButton.interactable = false;
				if (!shopItemData.ToyProductId.IsNullOrEmpty())
				{
					if (shopItemData.ToyLocalPrice != null)
					{
						global::Melvezo.ToyModule.CheckBillingPolicy checkBillingPolicy = new global::Melvezo.ToyModule.CheckBillingPolicy();
						checkBillingPolicy.productId = shopItemData.ToyProductId;
						checkBillingPolicy.itemLocalName = shopItemData.Name;
						checkBillingPolicy.itemLocalPrice = shopItemData.ToyLocalPrice;
						checkBillingPolicy.Dispatch();
					}
					else if (FeatureMatrix.Get("TestingModule") == FeatureOption.Enable)
					{
						ZenviRen.TestingModule.InAppPurchase inAppPurchase = new ZenviRen.TestingModule.InAppPurchase();
						inAppPurchase.productId = shopItemData.ToyProductId;
						inAppPurchase.Dispatch();
					}
				}
				else
				{
					new BuyShopItem(msg.Data).Dispatch();
				}
				base.gameObject.SetActive(false);
			});
			// Count labels left over from a previous bundle would otherwise stay visible.
			productCountText.gameObject.SetActive(false);
			bonusProductCountText.gameObject.SetActive(false);
			if (!shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(true);
				FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}
			bool timeBonus = msg.Data.TimeBonus;
			if (!shopItemData.ToyProductId.IsNullOrEmpty())
			{
				UpdateButtonState(availableCondition: true);
			}
			else
			{
				bool availableCondition = timeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice);
				UpdateButtonState(availableCondition);
			}
			UpdateJapanButton(shopItemData);
			infoButton.SetActive(false);
			UpdatePriceDisplay(shopItemData, timeBonus);
			backGroupStatusSelector.Set("Normal");
		}

		/// <summary>
		/// Multi-product offer. Its fixed slots under spOffersProductGroup each show one product.
		/// </summary>
		[Handler]
		private void Handler(ShowSpecialOffersDetailPopup msg)
		{
			type = Type.SpecialOffers;
			popupType = "ShowShopSpecialOffersDetailPopup";
			selector.Set(type.ToString());
			selector.Set("Show");
			Open();
			InitializeValue(msg.Data);
			UpdateMoney();
			spOffersNameText.SetTextTranslator(shopItemData.DisplayNameKey);
			spOffersSubText.SetTextTranslator(shopItemData.SubTextKey);
			closeButton.interactable = true;
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate
			{
				buyButton.onClick.RemoveAllListeners();
				closeButton.interactable = false;
				if (!shopItemData.ToyProductId.IsNullOrEmpty())
				{
					if (shopItemData.ToyLocalPrice != null)
					{
						global::Melvezo.ToyModule.CheckBillingPolicy checkBillingPolicy = new global::Melvezo.ToyModule.CheckBillingPolicy();
						checkBillingPolicy.productId = shopItemData.ToyProductId;
						checkBillingPolicy.itemLocalName = shopItemData.Name;
						checkBillingPolicy.itemLocalPrice = shopItemData.ToyLocalPrice;
						checkBillingPolicy.Dispatch();
					}
					else if (FeatureMatrix.Get("TestingModule") == FeatureOption.Enable)
					{
						ZenviRen.TestingModule.InAppPurchase inAppPurchase = new ZenviRen.TestingModule.InAppPurchase();
						inAppPurchase.productId = shopItemData.ToyProductId;
						inAppPurchase.Dispatch();
					}
				}
				else
				{
					new BuyShopItem(msg.Data).Dispatch();
				}
				base.gameObject.SetActive(false);
			});
			List<ProductData> products = msg.Data.ShopItemData.ProductDatas;
			// Slot i shows product i. Every slot is hidden first and stays hidden when there is no
			// product i or that product is Money, so a Money entry leaves its slot empty. Money
			// products are shown instead as the bonus of a matching Cash slot.
			for (int i = 0; i < spOffersProductGroup.childCount; i++)
			{
				Transform slot = spOffersProductGroup.GetChild(i);
				slot.SetActive(false);
				if (i >= products.Count)
				{
					continue;
				}
				ProductType productType = products[i].Type;
				if (productType == ProductType.Money)
				{
					continue;
				}
				string productNameText = GetProductNameText(products[i], msg.Data.ShopItemData.DisplayNameKey);
				string image = products[i].Image;
				slot.SetActive(true);
				FontManager.CheckDefaultFont(slot.Find("Text_ProductName").GetComponent<Text>()).text = productNameText;
				FontManager.CheckDefaultFont(slot.Find("Text_Bundle").GetComponent<Text>()).text = $"x{products[i].Count}";
				Image itemIcon = slot.Find("ItemIcon").GetComponent<Image>();
				CardView cardView = slot.Find("CARD_Compact_RT").GetComponent<CardView>();
				// A card product shows a card view at the player's current level, read through
				// GetCardLevel. Any other type shows the product image as an icon.
				switch (productType)
				{
				case ProductType.Card:
					itemIcon.SetActive(false);
					cardView.SetActive(true);
					CardData cardData = CardDataRepository.GetCardData(products[i].Name);
					ZenviRen.CardModule.GetCardLevel getCardLevel = new ZenviRen.CardModule.GetCardLevel
					{
						CardName = cardData.name
					};
					getCardLevel.Query();
					cardView.Set(cardData, getCardLevel.Level, 0);
					break;
				default:
					cardView.SetActive(false);
					itemIcon.SetActive(true);
					itemIcon.sprite = BundleResources.Load<Sprite>(image);
					break;
				}
				Text bonusText = slot.FindChildByName("Text_Bonus").GetComponent<Text>();
				bonusText.SetActive(false);
				// A Cash slot takes its bonus from the first Money product whose name appears
				// within the Cash product's name. With a count of 100 and a bonus of 20, Japan
				// shows "x100" and "+ <Bonus> 20", and other regions show "x120".
				if (products[i].Type == ProductType.Cash)
				{
					bool isJapan = ZenviRen.UI.Shop.ShopHelper.IsJapan();
					// Find calls the lambda immediately, so it reads the current i.
					ProductData bonusProduct = products.Find((ProductData product) => product.Type == ProductType.Money && products[i].Name.Contains(product.Name));
					int bonusCount = ((bonusProduct != null) ? bonusProduct.Count : 0);
					if (isJapan && bonusCount > 0)
					{
						FontManager.CheckDefaultFont(slot.Find("Text_Bundle").GetComponent<Text>()).text = $"x{products[i].Count}";
						bonusText.SetActive(true);
						FontManager.CheckDefaultFont(bonusText).text = $"+ {LocalizationDataRepository.TranslateText("Text/ShopScene/Bonus")} {bonusCount}";
					}
					else
					{
						FontManager.CheckDefaultFont(slot.Find("Text_Bundle").GetComponent<Text>()).text = $"x{products[i].Count + bonusCount}";
					}
				}
			}
			if (!shopItemData.DescriptionKey.IsNullOrEmpty())
			{
				commentText.SetActive(true);
				FontManager.CheckDefaultFont(commentText).text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}
			bool timeBonus = msg.Data.TimeBonus;
			if (!shopItemData.ToyProductId.IsNullOrEmpty())
			{
				UpdateButtonState(availableCondition: true);
			}
			else
			{
				bool availableCondition = timeBonus || (shopItemData.ShopPrice.HasValue && money >= shopItemData.ShopPrice);
				UpdateButtonState(availableCondition);
			}
			UpdateJapanButton(shopItemData);
			infoButton.SetActive(false);
			UpdatePriceDisplay(shopItemData, timeBonus);
			backGroupStatusSelector.Set("Normal");
		}

		/// <summary>
		/// Subscription products use the translated shop item display key. Every other type, listed
		/// or not, uses the product's own display name.
		/// </summary>
		public string GetProductNameText(ProductData product, string shopItemName)
		{
			switch (product.Type)
			{
			case ProductType.Money:
			case ProductType.Cash:
			case ProductType.Card:
			case ProductType.Achieve:
				return product.GetDisplayName();
			case ProductType.Subscription:
				return LocalizationDataRepository.TranslateText(shopItemName);
			default:
				return product.GetDisplayName();
			}
		}

		/// <summary>
		/// Searches the cached deck card views by card name. On the first match it fills the query
		/// and returns true. If no view holds that card, it returns false and the query stays
		/// unset.
		/// </summary>
		[Handler]
		private bool OnHandle(GetShopItemCardViewImage query)
		{
			foreach (CardViewImage cardViewImage in deckCardList)
			{
				CardInfo cardInfo = cardViewImage.GetCardInfo();
				if (cardInfo.CardName == query.CardName)
				{
					query.CardViewImage = cardViewImage;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Deck and Etc return an empty sequence, so they open with no animation. Card blocks input
		/// across a 0.2 s delay, and SpecialOffers falls back to the base sequence.
		/// </summary>
		public override Tween GetOpenSequence()
		{
			Sequence sequence = DOTween.Sequence();
			switch (type)
			{
			case Type.Deck:
			case Type.Etc:
				return sequence;
			case Type.Card:
				sequence.OnStart(delegate
				{
					new ModalModule.EnableInputBlock().Dispatch();
				});
				sequence.OnComplete(delegate
				{
					new ModalModule.DisableInputBlock().Dispatch();
				});
				sequence.SetDelay(0.2f);
				return sequence;
			default:
				return base.GetOpenSequence();
			}
		}

		public override Tween GetCloseSequence()
		{
			// Unity's overloaded null check is true for a destroyed object. In that case no close
			// tween is built.
			if (base.gameObject == null)
			{
				return null;
			}
			Sequence sequence = DOTween.Sequence();
			sequence.OnStart(delegate
			{
				new ModalModule.EnableInputBlock().Dispatch();
			});
			sequence.OnComplete(delegate
			{
				new ModalModule.DisableInputBlock().Dispatch();
			});
			// Input stays blocked for the sequence. At 0.2 s the popup hides and the info button
			// is cleared and hidden.
			sequence.InsertCallback(0.2f, delegate
			{
				// Checked again because the object can be destroyed between building the sequence
				// and running this callback.
				if (base.gameObject != null)
				{
					base.gameObject.SetActive(false);
				}
				if (infoButton == null)
				{
					return;
				}
				infoButton.onClick.RemoveAllListeners();
				infoButton.SetActive(false);
			});
			return sequence;
		}
	}
}
