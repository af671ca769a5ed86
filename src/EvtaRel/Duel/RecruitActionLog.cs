/*
 * Records a recruit declaration with the turn, the recruited card id and its slot, tagged
 * ActionLogType.Recruit and serialized to JSON.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class RecruitActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        [JsonProperty]
        public readonly int CardId;
        public RecruitActionLog(int turn, int cardId, SlotEnum slotEnum) : base(ActionLogType.Recruit, turn) { this.CardId = cardId; this.SlotEnum = slotEnum; }
    }
}
