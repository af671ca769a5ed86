/*
 * Builds the deck summaries that the deck selection popup shows. A Call_DeckList message triggers
 * building the list, which is dispatched in a SetDeckList message with the deck module's current
 * deck index. Five entries are always built. Each deck's card names are matched against the cards
 * the player owns to get card data and level, and the leader key supplies leader data and screen
 * offsets. Slots past the deck module's deck count get empty lists and null leader and offset.
 */
namespace ZenviRen
{
	using EvtaRel;
	using EvtaRel.Data;
	using Data;
	using Protocol;
	using System.Collections.Generic;
	using MVTCG.Network;
	using Melvezo;
	using UnityEngine;
	using CardData = EvtaRel.Data.CardData;
	using LeaderData = ZenviRen.Data.LeaderData;

	/// <summary>
	/// CardDataList and CardLevelList are parallel: both get one entry per matched card, so the
	/// same index refers to the same card.
	/// </summary>
	public class DeckData
	{
		public List<CardData> CardDataList;
		public List<int> CardLevelList;

		/// <summary>
		/// Null for any of the five slots that has no saved deck.
		/// </summary>
		public LeaderData LeaderData;
		public LeaderOffsetData OffsetData;
	}

	/// <summary>
	/// 덱 셀렉터와 덱 에디터간에 중간 다리 역할을 하는 클래스
	/// </summary>
	public class DeckSelector : Module
	{
		[Injection] private CardModule card = null;
		[Injection] private DeckModule deck = null;

		public int CurrentDeckIndex => deck.CurrentDeckIndex;

		public class Call_DeckList : MessageBase { }
		public class SetDeckList : MessageBase
		{
			public List<DeckData> DeckDataList;
			public int CurrentIndex;
		}

		[Handler]
		private void OnShowSelector(Call_DeckList msg)
		{
			var _msg = new SetDeckList();
            _msg.DeckDataList = GetDeckDataList();
			_msg.CurrentIndex = deck.CurrentDeckIndex;
			_msg.Dispatch();
		}

		public List<DeckData> GetDeckDataList()
		{
			// The owned cards are copied into a List so that List.Find can be used for the name
			// lookups below.
			var playerCards = new List<CardRow>(card.GetAllCards());

			var dataList = new List<DeckData>();

			// The count is fixed at five, not taken from the deck module. With three saved decks,
			// indices 3 and 4 still produce entries, but with empty lists and null leader data.
			for (int i = 0; i < 5; ++i)
			{
				// 덱에서 카드 찾아서 추가
				var cardList = new List<CardData>();
				var cardLevelList = new List<int>();
				LeaderData leaderData = null;
                LeaderOffsetData offsetData = null;

				if (i < deck.GetDeckCount())
				{
					foreach(var cardInfo in deck.GetDeckInfoByIndex(i).Cards)
					{
						// Find returns null when the player no longer owns a card named in the
						// deck, and that card is then skipped.
						var card = playerCards.Find(_card => _card.cardName.RawValue == cardInfo.CardName);
						if (card == null)
							continue;
						// The card data comes from the repository by name, but the level comes
						// from the owned card. A deck entry therefore shows the player's current
						// level for that card.
						var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(card.cardName.RawValue);
						cardList.Add(cardData);
						cardLevelList.Add(card.level);
					}

					var leaderCardKey = deck.GetDeckInfoByIndex(i).LeaderCard;
					leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(leaderCardKey);
					// The offsets are always fetched for the Res_Properly resolution.
					offsetData = ZenviRen.Data.DB.LeaderDataRepository.GetOffsetData(leaderCardKey, LeaderDataResolutions.ScreenResolution.Res_Properly);
				}

				dataList.Add(new DeckData
				{
					CardDataList = cardList,
					CardLevelList = cardLevelList,
					LeaderData = leaderData,
					OffsetData = offsetData,
				});
			}

			return dataList;
		}
	}
}
