/*
 * Shows a purchase popup for a shop item that bundles cards: it lists the cards, shows the price
 * and the player's balance, and sends the buy request. Awake wires the fixed buttons, collects the
 * card view slots once and hides the popup until an OpenSpecialCardDealPopup message arrives.
 * OnHandle stores the item in shopItemData, reads the balance into money, fills the card slots,
 * rebinds the buy button, then refreshes the texts, price, button state and region-specific legal
 * buttons. The buy action and the close sequence both deactivate the GameObject; the close
 * sequence does so 0.2 seconds after its start.
 */
using ZenviRen.Localization;

namespace ZenviRen.UI.Shop
{
	using System;
	using System.Collections.Generic;
	using static CardModule;
	using ZenviRen;
	using static ZenviRen.Data.DB;
	using EvtaRel.Data;
	using DG.Tweening;
	using Melvezo;
	using static Melvezo.ToyModule;
	using NPA;
	using static MoneyModule;
	using static TestingModule;
	using UI;
	using UI.Modal;
	using static UI.Modal.ModalModule;
	using UI.StateSelector;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class SpecialCardDealPopup : BasePopup
	{
		/// <summary>
		/// Currency icons for the price area; UpdatePriceDisplay turns all three on first, then
		/// hides them for store products or a "None" price type.
		/// </summary>
		[SerializeField] private GameObject moneyIcon;
		[SerializeField] private GameObject moneyIcon2;
		[SerializeField] private GameObject moneyIconBG;
		/// <summary>
		/// Group holding the payment-law buttons; shown only when ShopHelper.IsJapan() is true.
		/// </summary>
		[SerializeField] private GameObject payermentServiceAct;
		protected override void Awake()
		{
			base.Awake();

			// Tapping the background and pressing the close button behave the same: close, then
			// play the cancel sound.
			bgTrigger.AddListener(() =>
			{
				Close();
				Sound.SoundModule.PlayUISound(Sound.UISound.Cancel);
			});

			closeButton.onClick.AddListener(() =>
			{
				Close();
				Sound.SoundModule.PlayUISound(Sound.UISound.Cancel);
			});

			withDrawalDescButton.onClick.AddListener(() =>
			{
				Sound.SoundModule.PlayUISound(Sound.UISound.Confirm);
				NPAccount.Instance.ShowWeb(string.Empty, "http://m.publisher.example/terms/60");
			});

			// Slots are collected once, in GetComponentsInChildren order, so slot i always shows
			// card entry i and the number of slots never changes.
			deckCardList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());

			foreach (var item in deckCardList)
			{
				// Each slot must carry a ShowDetailCardPointerHandler; a click opens the detail
				// popup for that card at the level the slot was given in OnHandle.
				item.GetComponent<ShowDetailCardPointerHandler>().OnClick = (cardView) =>
				{
					var cardInfo = cardView.GetCardInfo();
					new OpenDetailCardPopup
					{
						CardData = CardDataRepository.GetCardData(cardInfo.CardName),
						Level = cardInfo.Level,
						SetupUpgrade = true
					}.Dispatch();
				};
			}

			// Hidden from the start; only OnHandle opens it.
			gameObject.SetActive(false);
		}

		[Handler]
		void OnHandle(OpenSpecialCardDealPopup msg)
		{
			// Selector states are applied before Open so the popup opens already in its deck
			// layout.
			selector.Set("Deck");
			selector.Set("Show");

			Open();
			// shopItemData must be set before UpdateMoney, which reads it.
			shopItemData = msg.Data.ShopItemData;
			UpdateMoney();
			TextTranslatorEx.SetTextTranslator(deckNameText, shopItemData.DisplayNameKey);

			var cardDatas = new List<CardData>();
			// Each parcel input entry is a string array whose index 0 is the kind and index 1 the
			// name; only "card" entries become slots, and other kinds are skipped.
			foreach (var input in msg.Data.ShopItem.parcelInput.Data)
			{
				switch (input[0])
				{
					case "card":
						var card = CardDataRepository.GetCardData(input[1]);
						cardDatas.Add(card);
						break;
				}
			}

			// Every slot is hidden first, so slots left over from a previous, larger deal do not
			// stay visible.
			foreach (var item in deckCardList)
			{
				item.SetActive(false);
			}

			for (int i = 0; i < cardDatas.Count; i++)
			{
				// The level comes from a query per card, so the slot shows the level the player
				// currently has.
				var query = new GetCardLevel
				{
					CardName = cardDatas[i].name,
				};
				query.Query();

				deckCardList[i].SetActive(true);
				deckCardList[i].Set(cardDatas[i], query.Level);
			}

			// Old listeners are cleared so that reopening for another item does not stack
			// handlers; the new lambda captures this msg.
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(() =>
			{
				// A store product id goes through billing: a policy check when a local price
				// exists, otherwise a direct in-app purchase. Without a product id the item is
				// bought through the shop.
				if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
				{
					if (shopItemData.ToyLocalPrice != null)
					{
						var msg1 = new CheckBillingPolicy();
						msg1.productId = shopItemData.ToyProductId;
						msg1.itemLocalName = shopItemData.Name;
						msg1.itemLocalPrice = shopItemData.ToyLocalPrice;
						msg1.Dispatch();
					}
					else
					{
						// The in-app purchase is sent only when this feature flag reads zero;
						// otherwise the click sends nothing.
						if ((ulong)FeatureMatrix.Get("TestingModule") == 0)
						{
							var msg2 = new InAppPurchase();
							msg2.productId = shopItemData.ToyProductId;
							msg2.Dispatch();
						}
					}
				}
				else
				{
					new ShopMessage.BuyShopItem(msg.Data, null, null).Dispatch();
				}

				// Whichever route ran, the popup hides itself directly instead of through Close,
				// so GetCloseSequence does not run here.
				buyButton.onClick.RemoveAllListeners();
				this.gameObject.SetActive(false);
			});

			// Without a description key the comment text is hidden rather than left with old text.
			if (shopItemData.DescriptionKey.IsNullOrEmpty() == false)
			{
				commentText.SetActive(true);
				commentText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(shopItemData.DescriptionKey);
			}
			else
			{
				commentText.SetActive(false);
			}

			if (msg.Data.ShopItemData.SubTextKey.IsNullOrEmpty() == false)
			{
				subText.SetActive(true);
				TextTranslatorEx.SetTextTranslator(subText, msg.Data.ShopItemData.SubTextKey);
			}
			else
			{
				subText.SetActive(false);
			}

			// Store products are always purchasable. Otherwise the price must be non-null and
			// covered by money, e.g. a price of 500 with money 300 disables the button and turns
			// the price red.
			if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
			{
				UpdateButtonState(true);
			}
			else
			{
				UpdateButtonState(shopItemData.ShopPrice != null && money >= shopItemData.ShopPrice);
			}

			UpdatePriceDisplay(shopItemData);

			UpdateJapanButton(shopItemData);
		}

		public override Tween GetOpenSequence()
		{
			var seq = DOTween.Sequence();

			return seq;
		}

		public override Tween GetCloseSequence()
		{
			// With no GameObject, null is returned and no tween is built.
			if (this.gameObject == null)
			{
				return null;
			}

			var seq = DOTween.Sequence();

			// Cleanup runs 0.2 seconds into the sequence: the info button is hidden and loses its
			// listeners, then the popup is deactivated.
			seq.InsertCallback(0.2f, () =>
			{
				infoButton.SetActive(false);
				infoButton.onClick.RemoveAllListeners();
				this.gameObject.SetActive(false);
				return;
			});

			return seq;
		}

		void UpdateMoney()
		{
			string moneyType = null;

			//토이상품일 경우
			if (shopItemData.ToyProductId.IsNullOrEmpty() == false)
				return;
			if (shopItemData.ShopPriceType == "None")
				return;

			moneyType = shopItemData.ShopPriceType;

			var query = new GetMoneyQuery(moneyType);
			// The balance, button state and icons change only when the query succeeds.
			if (query.Query())
			{
				money = query.Money;
				moneyValueText.CheckDefaultFont().text = ValueTextUpdater.GetLocaleValue(money);

				if (shopItemData != null)
				{
					if (shopItemData.ShopPrice != null)
					{
						UpdateButtonState(shopItemData.ShopPrice != null && money >= shopItemData.ShopPrice);
					}
				}

				moneyIconSelector.Set(moneyType);
				priceIconSelector.Set(moneyType);
			}
		}

		void UpdatePriceDisplay(ShopItemData shopItemData)
		{
			// A local store price string takes precedence over the numeric ShopPrice.
			if (shopItemData.ToyLocalPrice.IsNullOrEmpty() == false)
			{
				priceText.CheckDefaultFont().text = shopItemData.ToyLocalPrice;
			}
			else
			{
				priceText.CheckDefaultFont().text = shopItemData.ShopPrice.ToString();
			}

			moneyIcon.SetActive(true);
			moneyIcon2.SetActive(false);
			moneyIconBG.SetActive(true);

			var moneyType = shopItemData.ShopPriceType;
			// Listed currencies set their own icon state; "USD", "KRW" and any other type all fall
			// back to "Cash".
			switch (moneyType)
			{
				case "Gold":
				case "Gem":
				case "SpecialMission":
				case "Operation":
				case "InstantCompleteTicket":
				case "CommonParticle":
				case "UncommonParticle":
				case "RareParticle":
				case "EpicParticle":
				case "Arena":
				case "RChallenge":
					moneyIconSelector.Set(shopItemData.ShopPriceType);
					priceIconSelector.Set(shopItemData.ShopPriceType);
					break;
				case "USD":
				case "KRW":
					moneyIconSelector.Set("Cash");
					priceIconSelector.Set("Cash");
					break;
				default:
					moneyIconSelector.Set("Cash");
					priceIconSelector.Set("Cash");
					break;
			}

			// When the first product is a currency other than the one being paid, the second money
			// group shows the player's balance of it and the shared background is hidden.
			var firstProduct = shopItemData.GetFirst();

			if (firstProduct.Type == ProductType.Money
			    && shopItemData.ShopPriceType != firstProduct.Name)
			{
				var query = new GetMoneyQuery(firstProduct.Name);
				if (query.Query())
				{
					moneyIcon2.SetActive(true);
					moneyIcon2Selector.Set(firstProduct.Name);
					moneyValue2Text.CheckDefaultFont().text = query.Money.ToString();
					moneyIconBG.SetActive(false);
				}
			}

			// A price of exactly 0 changes the button label; a null price falls through to the
			// normal buy label.
			if (shopItemData.ShopPrice == 0 && shopItemData.ShopPrice != null)
			{
				//판매가격 0일 땐 "받기"버튼 문구로
				TextTranslatorEx.SetTextTranslator(buyButton.gameObject.FindChildByName<Text>("Text"), "Text/Tutorial/Popup/RECEIVE");
			}
			else
			{
				TextTranslatorEx.SetTextTranslator(buyButton.gameObject.FindChildByName<Text>("Text"), "Text/ShopScene/Root/PopupCanvas/ShopDetailCardPopup/Root/BuyButton/Button/Text/00010666");
			}

			// The withdrawal text is hidden by default and shown again below only for store or
			// "None" items in Korea.
			selector.Set("HiddenWithdrawalDesc");

			//토이상품일 경우
			if (shopItemData.ToyProductId.IsNullOrEmpty() == false || shopItemData.ShopPriceType == "None")
			{
				moneyIcon.SetActive(false);
				moneyIcon2.SetActive(false);
				moneyIconBG.SetActive(false);

				// With the device in Korean but the game in another language, the "₩" symbol in
				// the price text is replaced by "KRW".
				if (Application.systemLanguage == SystemLanguage.Korean && LocalizationDataRepository.TargetLanguage != Language.Korean)
				{
					priceText.CheckDefaultFont().text = priceText.text.Replace("₩", "KRW");
				}

				selector.Set(ShopHelper.IsKorea() ? "ShowWithdrawalDesc" : "HiddenWithdrawalDesc");
			}
		}

		/// <summary>
		/// Enabling or disabling the button also sets the price color: white when purchasable, red
		/// when not.
		/// </summary>
		void UpdateButtonState(bool availableCondition)
		{
			if (availableCondition)
			{
				buyButton.interactable = true;
				priceText.color = Color.white;
			}
			else
			{
				buyButton.interactable = false;
				priceText.color = Color.red;
			}
		}

		void UpdateJapanButton(ShopItemData shopItemData)
		{
			if(ShopHelper.IsJapan())
			{
				payermentServiceAct.SetActive(true);

				// Each law button is shown only when the item's matching flag is set, and its
				// listeners are reset each time so that only one handler is attached.
				if(shopItemData.FundSettlementLaw())
				{
					fundSettlementLawButton.SetActive(true);
					fundSettlementLawButton.onClick.RemoveAllListeners();
					fundSettlementLawButton.onClick.AddListener( () => 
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

				if(shopItemData.SpecifiedCommercialLaw())
				{
					specifiedCommericalLawButton.SetActive(true);
					specifiedCommericalLawButton.onClick.RemoveAllListeners();
					specifiedCommericalLawButton.onClick.AddListener( () =>
					{
						// On platforms other than Android and iOS the url stays empty.
						var url = string.Empty;
						if (global::Melvezo.UnityPlatform.IsForAndroid)
						{
							url = "https://m.publisher.example/terms/403";
						}
						else if(global::Melvezo.UnityPlatform.IsForIOS)
						{
							url = "https://m.publisher.example/terms/404";
						}

						UnityEngine.Debug.LogWarning("specifiedCommericalLawButton");
						new global::Melvezo.ToyModule.ShowWebPage
						{
							pageTitle = "特定商取引に基づく表記",
							pageUrl = url
						}.Dispatch();

					});
				}
				else
				{
					specifiedCommericalLawButton.SetActive(false);
					specifiedCommericalLawButton.onClick.RemoveAllListeners();
				}
			}
			else
			{
				// Outside Japan both law buttons are cleared and hidden along with their group.
				payermentServiceAct.SetActive(false);
				fundSettlementLawButton.onClick.RemoveAllListeners();
				fundSettlementLawButton.SetActive(false);
				specifiedCommericalLawButton.onClick.RemoveAllListeners();
				specifiedCommericalLawButton.SetActive(false);
			}
		}

		/// <summary>
		/// Carries the UI data; OnHandle reads ShopItemData for display and ShopItem.parcelInput
		/// for the card list.
		/// </summary>
		public class OpenSpecialCardDealPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
		}

		public class CardPackEndCall : MessageBase {}

		/// <summary>
		/// SceneObject paths are relative to the popup root; "./" binds the selector on the root
		/// itself.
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

		[SceneObject("./CommentText")]
		private Text commentText;

		[SceneObject("./BuyButton")]
		private Button buyButton;

		[SceneObject("./InfoButton")]
		private Button infoButton;

		[SceneObject("./PriceText")]
		private Text priceText;
		[SceneObject("./PriceText/MoneyIcon")]
		private StateSelector_V3 priceIconSelector;

		[SceneObject("./TitleText")]
		private Text deckNameText;

		[SceneObject("./DeckCardList")]
		private Transform cardListRoot;

		[SceneObject("./CardLayout/Deck/SubText")]
		private Text subText;

		//결제 법령
		[SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_FundSettlementLaw")]
		private Button fundSettlementLawButton;

		[SceneObject("./CardLayout/ButtonGroup_PaymentServicesAct/Button_SpecifiedCommercialLaw")]
		private Button specifiedCommericalLawButton;

		[SceneObject("./Text_WithdrawalDesc")]
		private Button withDrawalDescButton;

		/// <summary>
		/// The balance of the price currency from the last successful UpdateMoney query.
		/// </summary>
		private int money;
		private ShopItemData shopItemData;
		private List<CardViewImage> deckCardList;
	}
}
