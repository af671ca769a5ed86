/*
 * Builds a suggested card order for a deck editor and then fills the empty slots of a deck list
 * from it. ChoiceCardList must run first: it keeps the binder and deck lists, clears the recommend
 * flags, and ranks candidates. It then takes up to ten recommendations (free characters, events,
 * then cost 1 to 3 characters) and queues their Index values. MakeDeck writes into the same deck
 * list held by reference. It fills null slots from that queue, then from the remaining candidates.
 * Binder cards are looked up by Index, so each card's Index must be its position in binderList.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using Melvezo;
using static Melvezo.RandomEx;
using ZenviRen.DeckEditor;

namespace ZenviRen
{
	public class DeckAutoCompleteHelper
	{
		/// <summary>
		/// The binderlist.
		/// </summary>
		List<CardElement> binderList;

		/// <summary>
		/// The decklist.
		/// </summary>
		List<CardElement> deckList;

		/// <summary>
		/// The candidatedlist.
		/// </summary>
		List<CardElement> candidatedList = new List<CardElement>();

		/// <summary>
		/// The recommendedqueue.
		/// </summary>
		Queue<int> recommendedQueue = new Queue<int>();

		/// <summary>
		/// Choices the card list.
		/// </summary>
		/// <param name="binder">Binder.</param>
		/// <param name="deck">Deck.</param>
		public void ChoiceCardList(List<CardElement> binder, List<CardElement> deck)
		{
			binderList = binder;
			deckList = deck;

			foreach (var x in binderList) {
				x.IsRecommend = false;
			}

			candidatedList.Clear ();
			recommendedQueue.Clear ();

			// Deck cards go first, so a recommendation can be a card already in the deck; it is
			// still flagged and queued, and MakeDeck skips it.
			candidatedList.AddRange(deckList.Where((card) => card != null));

			// Free characters not in the deck, strongest first: hp 3 and atk 2 (5) ranks ahead of
			// hp 2 and atk 2 (4).
			var charHp4_8 = binderList.Where(
				x => !x.IsInDeck 
				&& x.CardData.cardType.IsCharacterCard() 
				&& x.CardData.cost == 0)
				.OrderByDescending(x => x.CardData.hp + x.CardData.atk)
				.ToList();
			candidatedList.AddRange(charHp4_8);
			
			// Except keeps the free characters from being added twice. The random tiebreak varies
			// the order within one rarity from call to call.
			candidatedList.AddRange(binderList.Except(charHp4_8)
				.Where(x => !x.IsInDeck)
				.OrderByDescending(x => x.CardData.rarity)
				.ThenBy(x => Melvezo.RandomEx.Random.Next()));

			// The same query is used three times and yields three different cards, because
			// CheckCardElement removes each pick from the candidates. It yields null once none is
			// left.
			var c1st = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
			CheckCardElement(c1st); 

			var c2nd = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
			CheckCardElement(c2nd); 

			var c3rd = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0);
			CheckCardElement(c3rd);
			
			var s1st = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard && x.CardData.AbilityTag == AbilityTag.AttackOnEntered);
			CheckCardElement(s1st);

			var s2nd = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard && x.CardData.AbilityTag == AbilityTag.MultiAttackOnEntered);
			CheckCardElement(s2nd);

			// Runs after the two ability-specific picks are removed, so it takes the first
			// remaining event card of any ability.
			var e1st = candidatedList.FirstOrDefault(x => x.CardData.cardType == CardType.EventCard);
			CheckCardElement(e1st);
			
			var c4st = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 1); 
			CheckCardElement(c4st);

			var c5st = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 1);
			CheckCardElement(c5st);

			var c6st = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 2);
			CheckCardElement(c6st);

			var c7st = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 3);
			CheckCardElement(c7st);

		}

		/// <summary>
		/// Checks the card element.
		/// </summary>
		/// <param name="cardElem">Card elem.</param>
		private void CheckCardElement(CardElement cardElem)
		{
			// A null pick is ignored, so a missing kind only shortens the queue.
			if (cardElem != null) {
				cardElem.IsRecommend = true;
				candidatedList.Remove(cardElem);
				recommendedQueue.Enqueue(cardElem.Index);
			}
		}

		/// <summary>
		/// Makes the deck.
		/// </summary>
		public void MakeDeck()
		{
			// Fills every empty slot: queued picks first, then free characters, then any character
			// left among the candidates; slots stay empty once no character is left.
			var deckIdx = deckList.FindIndex(card => card == null);
			while (deckIdx != -1) {
				// 추천 카드 집어넣기
				if (recommendedQueue.Count > 0) {
					var idx = recommendedQueue.Dequeue(); 
					var card = binderList[idx];
					if (card.IsInDeck) {
						// deckIdx is unchanged, so the same empty slot is retried with the next
						// queued pick.
						continue;
					}
					card.IsInDeck = true;
					deckList[deckIdx] = card;
				// 뽑은 카드들을 다 넣으면 코스트 0 카드로 채우기
				}else if (candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0) != null) {
					var could0CostCard = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard() && x.CardData.cost == 0); 
					if (could0CostCard != null) {
						var cost0CardElem = binderList[could0CostCard.Index];
						// If the card is already in the deck, it is still dropped from the
						// candidates and the slot stays empty for the next pass.
						if (!cost0CardElem.IsInDeck) {
							cost0CardElem.IsInDeck = true;
							deckList[deckIdx] = cost0CardElem;	
						}
						candidatedList.Remove(could0CostCard);
					}
				} else {
					// 낼 수 있는 카드일 경우
					var card = candidatedList.FirstOrDefault(x => x.CardData.cardType.IsCharacterCard());
					// With no character candidates left, the remaining null slots stay empty.
					if (card == null)
						break;
					var charCard = binderList[card.Index];
					if (charCard.IsInDeck) {
						candidatedList.Remove(card);
						continue;
					}
					charCard.IsInDeck = true;
					deckList[deckIdx] = charCard;	
					candidatedList.Remove(card);
				}
				// Re-found after each pass; the loop ends when no null slot remains.
				deckIdx = deckList.FindIndex(card => card == null);
			}
		}
	}
}
