using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Log of a card being recruited into a slot.
    /// </summary>
    public class RecruitActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        [JsonProperty]
        public readonly int CardId;
    }
}
