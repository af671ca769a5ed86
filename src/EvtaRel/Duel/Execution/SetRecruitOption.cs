/*
 * Holds a recruit option for one battlefield slot and a flag marking it as for a character, which
 * defaults to false when omitted. It declares no Execute override.
 */
namespace EvtaRel.Duel.Execution
{
    class SetRecruitOption : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        public readonly SlotEnum SlotEnum;

        [Newtonsoft.Json.JsonProperty]
        public readonly RecruitOption Option;

        [Newtonsoft.Json.JsonProperty]
        public readonly bool IsCharacter;
        public SetRecruitOption(SlotEnum slotEnum, RecruitOption option, bool isCharacter = false) { this.SlotEnum = slotEnum; this.Option = option; this.IsCharacter = isCharacter; }
    }
}
