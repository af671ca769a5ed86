/*
 * Discards listed cards from a player's hand. Ids not found in hand are skipped. Each card found
 * is flagged, hidden, taken out of hand and, if it can be resolved, put in the library queue and
 * recorded.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel.Duel.Execution
{
	/// <summary>
	/// カード捨てる.
	/// </summary>
	class DiscardCard : ExecutionBase
	{
		/// <summary>
		/// カードを捨てさせるプレイヤー
		/// </summary>
		[JsonProperty] public readonly PlayerNo PlayerNo;
		/// <summary>
		/// 捨てさせるカードID.
		/// </summary>
		[JsonProperty] public readonly List<int> CardIdList;
		[JsonProperty] public readonly bool Replace;

		[JsonConstructor]
		public DiscardCard(PlayerNo playerNo, List<int> cardIdList, bool replace = false)
		{
			PlayerNo = playerNo;
			CardIdList = cardIdList;
			Replace = replace;
		}

		public override void Execute(Duel duel)
		{
			var player = duel.GetPlayer(PlayerNo);
			var deck = player.GetDeck();
			var hand = player.GetHand();
			var library = player.GetLibrary();

			// Every id is resolved through FindCardDesc before the hand is checked, so discardCard
			// is the duel-level description and desc is the hand's own entry.
			var discardList = CardIdList.Select(duel.FindCardDesc).ToList();

			foreach (var discardCard in discardList)
			{
				var cardId = discardCard.CardId;

				var desc = hand.FindCardById(cardId);
				if (desc == null)
				{
					continue;
				}

				// SetFlag with -1 is called once per card actually discarded; two discards mean
				// two calls.
				player.SetFlag(PlayerFlag.DiscardCard, -1);
				desc.IsReplaced = false;
				desc.IsVisible = false;
				hand.RemoveCard(desc);

				// Both branches below do the same work. The first runs when the deck also holds
				// the id; the second runs when FindCardDesc still finds it. A hand card matched by
				// neither is removed from hand but is not enqueued, recorded or logged.
				var deckCardDes = deck.FindCardById(cardId);
				// デッキからカードを捨てる
				if (deckCardDes != null)
				{
					library.Enqueue(discardCard);
					player.UseCardRecords.Record(new List<string> { "DiscardCard" }, new List<string> { discardCard.Name }, 1);
					// With Replace set, each discard also counts toward the ReplaceCard objective;
					// for example, three discards add 3.
					if (Replace)
					{
						player.Records.Increase(ObjectiveType.ReplaceCard, string.Empty, 1);
					}

					var log = new DiscardActionLog(duel.Turn, cardId);
					player.ActionLogList.Add(log);
					continue;
				}

				var cardDes = duel.FindCardDesc(cardId);
				if (cardDes != null)
				{
					library.Enqueue(discardCard);
					player.UseCardRecords.Record(new List<string> { "DiscardCard" }, new List<string> { discardCard.Name }, 1);
					if (Replace)
					{
						player.Records.Increase(ObjectiveType.ReplaceCard, string.Empty, 1);
					}

					var log = new DiscardActionLog(duel.Turn, cardId);
					player.ActionLogList.Add(log);
					continue;
				}
			}
		}
	}
}
