/*
 * Groups a melee attack's backstep, advance and return settings with a UseDefault flag, and
 * Json.NET fills all of them through private JsonProperty setters.
 */
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class MeleeAttack
    {
        [ToggleGroupBegin(ToggleActive.WhenFalse)]
        [JsonProperty]
        [CustomLabel("Default값 사용")]
        public bool UseDefault { get; private set; }
        [LineHeaderAttribute("캐릭터 사전 동작", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public CharacterBackstep Backstep { get; private set; }
        [LineHeaderAttribute("캐릭터 전진", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public CharacterAdvanceMelee Advance { get; private set; }
        [JsonProperty]
        [ToggleGroupEnd]
        [LineHeaderAttribute("캐릭터 복귀", false, "#B4B4B499", "#ffffff20")]
        public CharacterReturn Return { get; private set; }

        /// <summary>
        /// Deep-copies each nested settings object through its own Clone, so the copy shares no
        /// objects with the original. If Backstep, Advance or Return is null, this throws
        /// NullReferenceException.
        /// </summary>
        public MeleeAttack Clone()
        {
            var clone = new MeleeAttack();
            clone.UseDefault = UseDefault;
            clone.Backstep = Backstep.Clone();
            clone.Advance = Advance.Clone();
            clone.Return = Return.Clone();
            return clone;
        }
    }
}
