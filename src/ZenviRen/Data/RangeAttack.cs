/*
 * Groups the three phases of a ranged attack motion. Each phase starts as a new instance, so a
 * RangeAttack built without those JSON fields has no null phase. UseDefault starts true.
 */
using DG.Tweening;
using Newtonsoft.Json;

namespace ZenviRen.Data {
    public class RangeAttack {
        [IxmeZa.ToggleGroupBegin(IxmeZa.ToggleActive.WhenFalse), IxmeZa.CustomLabel("Default값 사용")]        [JsonProperty]
        public bool UseDefault { get; private set; } = true;
       
        [JsonProperty, LineHeader("캐릭터 사전 동작", false, "#B4B4B499", "#ffffff20")]
        public CharacterBackstep Backstep { get; private set; } = new CharacterBackstep();
        
        [JsonProperty, LineHeader("캐릭터 사격 모션", false, "#B4B4B499", "#ffffff20")]
        public CharacterAdvanceRange Advance { get; private set; } = new CharacterAdvanceRange();
        
        [IxmeZa.ToggleGroupEnd, LineHeader("캐릭터 후퇴", false, "#B4B4B499", "#ffffff20"), JsonProperty]
        public CharacterReturn Return { get; private set; } = new CharacterReturn();

    }
}
