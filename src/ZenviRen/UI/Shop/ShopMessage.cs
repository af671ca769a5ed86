/*
 * Defines the message and query types that shop UI code passes around. Popup requests carry the
 * selected item's UI data, and some carry extra context. A purchase request can carry optional
 * success and failure callbacks. Other messages report a completed purchase, reset a named shop,
 * or clear a red-dot indicator. One query asks for a card's view image.
 */
using ZenviRen.Data;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.Shop
{
	public class ShopMessage
	{
		//"단일 상품" 팝업 요청
		public class ShowShopDetailCardPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
			/// <summary>
			/// Only the single-item popup request carries a position. The other popup requests hold
			/// just the item data.
			/// </summary>
			public Vector3 StartPosition;
		}

		//랜덤카드(팩) 팝업 요청
		public class ShowShopRandomBoxDetailPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
		}

		//편성 카드 팝업 요청
		public class ShowShopDeckDetailPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
			public string DeckName { get; set; }
		}

		//재화 팝업 요청
		public class ShowShopMoneyDetailPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
		}

		//정기결제 팝업 요청
		public class ShowSubscriptionDetailPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
		}

		//스페셜오퍼 팝업 요청
		public class ShowSpecialOffersDetailPopup : MessageBase
		{
			public ShopItemUIData Data { get; set; }
		}

		//랜덤카드 확률 팝업 요청
		public class ShowShopRandomBoxProbability : MessageBase
		{
			/// <summary>
			/// Unlike the other popup requests, this one takes ShopItemData rather than
			/// ShopItemUIData, and also takes the random box data.
			/// </summary>
			public ShopItemData Data { get; set; }
			public RandomBoxData RandomBoxData { get; set; }
		}

		public class BuyShopItem : MessageBase
		{
			public readonly ShopItemUIData ShopItemUIData;
			/// <summary>
			/// Callbacks run after the purchase succeeded or failed; either may be null.
			/// </summary>
			public readonly Action OnSuccessPresentation;
			public readonly Action OnFailPresentation;

			/// <summary>
			/// The fields are readonly and set only here, so a request cannot be changed after it
			/// is built. Omitted callbacks stay null.
			/// </summary>
			public BuyShopItem(ShopItemUIData shopItemUIData, Action onSuccessPresentation = null, Action onFailPresentation = null)
			{
				ShopItemUIData = shopItemUIData;
				OnSuccessPresentation = onSuccessPresentation;
				OnFailPresentation = onFailPresentation;
			}
		}

		public class CompleteBuyShopItem : MessageBase
		{
			public string ProductId { get; set; }
			public ShopItemData ShopItemData { get; set; }
		}

		public class ResetShopItem : MessageBase
		{
			public string ShopName { get; set; }
		}

		/// <summary>
		/// Adds no members, so it differs from ResetShopItem only by its type.
		/// </summary>
		public class SpecialCardDealReset : ResetShopItem { }

		public class BuyDeckItemCall : MessageBase
		{
			public string DisplayName { get; set; }
			public List<string> CardPack { get; set; }
			public bool IsAddDeck { get; set; }
			public bool IsSupplyPack { get; set; }
		}

		public class RemoveToggleReddotIndicator : MessageBase
		{
			public string ShopName { get; set; }
		}

		public class GetShopItemCardViewImage : QueryBase
		{
			public string CardName;

			/// <summary>
			/// CardName is set by the asker. The field marked QueryReply receives the answer.
			/// </summary>
			[QueryReply]
			public CardViewImage CardViewImage;
		}
	}
}
