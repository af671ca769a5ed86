/*
 * Overrides the cost of a card as shown in a hand. Execute looks up the card description by
 * CardId, replaces its CardCost with Cost, and appends HandCardUIExecution to its list. An unknown
 * card ID changes nothing. PlayerNo is serialized but Execute does not read it.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// 手札に表示されているカードのコストを与える
    /// </summary>
    class SetHandCardCost : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly int CardId;
        [JsonProperty]
        public readonly int Cost;
        [JsonProperty]
        public readonly HandCardUIExecution HandCardUIExecution;
        public SetHandCardCost(PlayerNo playerNo, int cardId, int cost, HandCardUIExecution exe) { PlayerNo = playerNo; CardId = cardId; Cost = cost; HandCardUIExecution = exe; }

        /// <summary>
        /// 実行
        /// </summary>
        public override void Execute(Duel duel)
        {
            CardDesc cardDesc = duel.FindCardDesc(CardId);
            if (cardDesc != null)
            {
                // コストを置き換えます。
                cardDesc.CardCost = Cost;
                cardDesc.HandCardUIExecutions.Add(HandCardUIExecution);
            }

        }
    }
}
