/*
 * Plays an action card straight from a player's library. A reusable card returns to the same
 * library, a non-reusable one goes to the used zone, and a token is removed and placed nowhere.
 * Every play is then queued as a used event card and added to the player's action log.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    internal class UseActionCardFromLibrary : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;
        [JsonProperty] public readonly SlotEnum? SlotEnum;
        [JsonProperty] public readonly int CardId;
        [JsonProperty] public readonly bool IsResuable;
        [JsonProperty] public readonly bool IsShowCenter;

        [JsonConstructor]
        public UseActionCardFromLibrary(PlayerNo playerNo, SlotEnum? slotEnum, int cardId, bool isResuable,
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
            var library = player.GetLibrary();
            var card = library.FindCardById(CardId);
            // For a reusable card, this remove is followed by AddCard on the same library, so the
            // card ends wherever AddCard puts it, not where it was.
            library.RemoveCard(card.CardId);

            if (card.IsToken == false)
            {
                if (IsResuable)
                {
                    library.AddCard(card);
                }
                else
                {
                    var usedZone = player.GetUsedZone();
                    usedZone.AddCard(card);
                }
            }

            // The queue entry and log entry are written for tokens too.
            duel.UsedEventCardInfos.Enqueue(new UsedEventCardInfo(PlayerNo, SlotEnum, CardId));
            var log = new ActionCardActionLog(duel.Turn, CardId, SlotEnum);
            player.ActionLogList.Add(log);
        }
    }
}
