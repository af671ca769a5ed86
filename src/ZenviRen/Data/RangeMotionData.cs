/*
 * Holds two leader RangeAttack settings and a UseDefault flag. None of them has an initializer, so
 * unless JSON supplies values the attacks are null and the flag is false.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class RangeMotionData
    {
        [IxmeZa.ToggleGroupBegin(IxmeZa.ToggleActive.WhenFalse), IxmeZa.CustomLabel("Default값 사용")]
        [JsonProperty]
        public bool UseDefault { get; private set; }

        [LineHeader("리더 원거리 공격 (일반)", false, "#B4B4B499", "#ffffff20"), JsonProperty]
        public RangeAttack CommonLeaderRangeAttack { get; private set; }

        [IxmeZa.ToggleGroupEnd, LineHeader("리더 원거리 공격 (막타)", false, "#B4B4B499", "#ffffff20"), JsonProperty]
        public RangeAttack FinalLeaderRangeAttack { get; private set; }

    }
}
