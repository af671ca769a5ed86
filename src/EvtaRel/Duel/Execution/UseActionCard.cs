/*
 * Plays an action card from a player's hand. The card leaves the hand and goes back to the library
 * if it is reusable, or to the used zone if not. The use is then recorded in the duel's queue of
 * used event cards and in the player's action log. A token card leaves the hand but is placed in
 * no zone.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    internal class UseActionCard : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;
        [JsonProperty] public readonly SlotEnum? SlotEnum;
        [JsonProperty] public readonly int CardId;
        [JsonProperty] public readonly bool IsResuable;
        [JsonProperty] public readonly bool IsShowCenter;

        /// <summary>
        /// Json.NET rebuilds the execution through this constructor; callers that omit isShowCenter
        /// get true.
        /// </summary>
        [JsonConstructor]
        public UseActionCard(PlayerNo playerNo, SlotEnum? slotEnum, int cardId, bool isResuable,
            bool isShowCenter = true)
        {
            PlayerNo = playerNo;
            SlotEnum = slotEnum;
            CardId = cardId;
            IsResuable = isResuable;
            IsShowCenter = isShowCenter;
        }

        public override void Execute(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            var hand = player.GetHand();
            var card = hand.FindCardById(CardId);
            // The card is taken out of the hand before it is added anywhere, so it is never in two
            // zones at once.
            hand.RemoveCard(card.CardId);

            if (card.IsToken == false)
            {
                if (IsResuable)
                {
                    var library = player.GetLibrary();
                    library.AddCard(card);
                }
                else
                {
                    var usedZone = player.GetUsedZone();
                    usedZone.AddCard(card);
                }
            }

            // Tokens reach this point as well, so a played token is still queued and logged.
            duel.UsedEventCardInfos.Enqueue(new UsedEventCardInfo(PlayerNo, SlotEnum, CardId));
            var log = new ActionCardActionLog(duel.Turn, CardId, SlotEnum);
            player.ActionLogList.Add(log);
        }
    }
}
