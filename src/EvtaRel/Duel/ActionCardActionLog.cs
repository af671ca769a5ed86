/*
 * Records an action card declaration by turn and card id, with an optional slot, tagged
 * ActionLogType.ActionCard for JSON logs.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class ActionCardActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly SlotEnum? SlotEnum = null;

        [JsonProperty]
        public readonly int CardId;

        public ActionCardActionLog(int turn, int cardId, SlotEnum? slotEnum) : base(ActionLogType.ActionCard, turn)
        {
            CardId = cardId;
            SlotEnum = slotEnum;
        }
    }
}
