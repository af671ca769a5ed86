/*
 * Records a move declaration with the turn, the moved card id and the target slot, tagged
 * ActionLogType.Move and serialized to JSON.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class MoveActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        [JsonProperty]
        public readonly int CardId;
        public MoveActionLog(int turn, int cardId, SlotEnum slotEnum) : base(ActionLogType.Move, turn) { this.CardId = cardId; this.SlotEnum = slotEnum; }
    }
}
