/*
 * Records that a player used a card. UseCardRecords gets two entries for the card name: one under
 * the key and one under the key with a _CardId suffix. If the card factory knows the name, Records
 * also counts the use by cost, card type and rarity.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class UseCardRecord : ExecutionBase
    {
        [JsonProperty] private readonly PlayerNo playerNo;
        [JsonProperty] private readonly string key;
        [JsonProperty] private readonly string cardName;
        public UseCardRecord(PlayerNo playerNo, string key, string cardName) { this.playerNo = playerNo; this.key = key; this.cardName = cardName; }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);

            // 같은 카드 사용 횟수 기록
            player.UseCardRecords.Record(new List<string> { key }, new List<string> { cardName });

            // CardId별로 기록
            player.UseCardRecords.Record(new List<string> { $"{key}_CardId" }, new List<string> { cardName });

            // 코스트별 기록
            var card = duel.CardFactory.GetCardData(cardName);
            // An unknown card name skips the stat counters, but the two use records above are
            // already written.
            if (card is not null)
            {
                // Cost feeds two objective types under the same string key; for example, a cost of
                // 3 adds 1 under "3" in both.
                player.Records.Increase(ObjectiveType.CostPerUseCount, card.cost.ToString(), 1);
                player.Records.Increase(ObjectiveType.UseCardWhoseCostIsN, card.cost.ToString(), 1);
                player.Records.Increase(ObjectiveType.CardTypePerUseCount, card.cardType.ToString(), 1);
                player.Records.Increase(ObjectiveType.CardRarityPerUseCount, card.rarity.ToString(), 1);
            }
        }
    }
}
