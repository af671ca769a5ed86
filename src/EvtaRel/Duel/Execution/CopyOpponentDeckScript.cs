/*
 * Gives one player a copy of the opponent's deck. For each opposing card it builds a CardInfo from
 * name and level only, wraps the list in a DeckInfo named CopyOpponentDeck under the opponent
 * leader's name, and installs it with SetNewDeck.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
	/// <summary>
	/// 対戦相手のデッキと同じデッキを使用する.
	/// </summary>
	class CopyOpponentDeckScript : ExecutionBase
	{
		[JsonProperty]
		private readonly PlayerNo playerNo;

		[JsonConstructor]
		public CopyOpponentDeckScript(PlayerNo playerNo)
		{
			this.playerNo = playerNo;
		}

		public override void Execute(Duel duel)
		{
			var oppositePlayer = duel.GetPlayer(playerNo.GetOppositePlayerNo());
			var oppositeDeck = oppositePlayer.GetDeck();
			var tramsformplayer = duel.GetPlayer(playerNo);

			var cardInfos = new List<CardInfo>();
			foreach (var card in oppositeDeck.Cards)
			{
				cardInfos.Add(new CardInfo(card.Name, card.Level));
			}
			var info = new DeckInfo("CopyOpponentDeck", oppositePlayer.Leader.Name, cardInfos);
			tramsformplayer.SetNewDeck(duel, info);
		}
	}
}
