/*
 * Moves the listed cards into a player's hand. If the duel has a non-empty NotToDrawCardsList,
 * each card is taken out of the library by id; otherwise one library entry is dequeued per card.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel.Duel.Execution
{
	/// <summary>
	/// カード引く.
	/// </summary>
	class DrawCard : ExecutionBase
	{
		[JsonProperty] public readonly PlayerNo PlayerNo;
		[JsonProperty] public readonly List<int> CardIdList;
		[JsonProperty] public readonly int LibraryCount;
		[JsonProperty] public readonly bool IsReplaced;

		[JsonConstructor]
		public DrawCard(PlayerNo playerNo, List<int> cardIdList, int libraryCount, bool isReplaced = false)
		{
			PlayerNo = playerNo;
			CardIdList = cardIdList;
			LibraryCount = libraryCount;
			IsReplaced = isReplaced;
		}

		public override void Execute(Duel duel)
		{
			var drawCardList = CardIdList.Select(duel.FindCardDesc).ToList();

			var player = duel.GetPlayer(PlayerNo);
			var library = player.GetLibrary();

			foreach (var desc in drawCardList)
			{
				var characterId = desc.CardId;
				// A card whose id is already a character on the battlefield is skipped entirely:
				// it is not flagged, not taken from the library and not added to hand.
				if (duel.Battlefield.FindCharacter(characterId) != null)
				{
					continue;
				}

				desc.IsReplaced = IsReplaced;
				// IsVisible is given the same value as IsReplaced.
				desc.IsVisible = IsReplaced;

				if (duel.NotToDrawCardsList != null && duel.NotToDrawCardsList.Count != 0)
				{
					library.RemoveCard(desc.CardId);
				}
				else
				{
					var item = library.Dequeue(duel);
				}

				player.AddHandCard(desc);
			}
		}
	}
}
