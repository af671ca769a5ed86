/*
 * Debug execution: when run, it replaces card data in one player's deck. It passes the stored
 * player, card list and start id unchanged to that player's ChangeCardInfo.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{

	class ChangeDeckCardsForDebug : ExecutionBase
	{
		[JsonProperty] private readonly PlayerNo playerNo;
		[JsonProperty] private readonly List<CardInfo> cardInfos;
		[JsonProperty] private readonly int startId;

		[JsonConstructor]
		public ChangeDeckCardsForDebug(PlayerNo playerNo, List<CardInfo> cardInfos, int startId)
		{
			this.playerNo = playerNo;
			this.cardInfos = cardInfos;
			this.startId = startId;
		}

		public override void Execute(Duel duel)
		{
			Player player = duel.GetPlayer(playerNo);
			player.ChangeCardInfo(duel, playerNo, cardInfos, startId);
		}
	}
}
