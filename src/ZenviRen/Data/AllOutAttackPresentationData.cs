/*
 * Holds timing, offset and easing values for the all-out attack presentation, read from JSON.
 * JsonProperty lets Newtonsoft write the private setters, so outside code can read these values
 * but not change them.
 */
using DG.Tweening;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class AllOutAttackPresentationData
    {
        /// <summary>
        /// The LineHeader labels group the properties under them. The Korean labels cover
        /// characters disappearing after the all-out attack, how long the simple 0-cost
        /// presentation lasts, and the wait after the final blow.
        /// </summary>
        [LineHeader("FX Delay", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public float FinishDisappearStart { get; private set; }

        [JsonProperty]
        public float FinishDisappear { get; private set; }

        [LineHeader("총공격 이후 캐릭터 사라지기 관련", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public float CharacterDownY { get; private set; }
        [JsonProperty]
        public float CharacterDownDuration { get; private set; }
        /// <summary>
        /// Each Ease is a DOTween easing type. It is paired with the Y offset and duration just
        /// above it, and the slot and jump groups follow the same pattern.
        /// </summary>
        [JsonProperty]
        public Ease CharacterDownEase { get; private set; }

        [JsonProperty]
        public float Interval { get; private set; }
        [JsonProperty]
        public float SlotDownY { get; private set; }
        [JsonProperty]
        public float SlotDownDuration { get; private set; }
        [JsonProperty]
        public Ease SlotDownEase { get; private set; }
        [JsonProperty]
        public float SlotBreakDelay { get; private set; }
        [JsonProperty]
        public float JumpDuration { get; private set; }
        [JsonProperty]
        public float JumpHeight { get; private set; }
        [JsonProperty]
        public Ease JumpEase { get; private set; }
        [JsonProperty]
        public float Duration { get; private set; }

        [LineHeader("0코스트 간단한 총공격 연출의 지속시간", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public float SimpleAttackDelay { get; private set; }

        [LineHeader("파이널 블로우 후 대기시간", false, "#B4B4B499", "#ffffff20")]
        [JsonProperty]
        public float FinalBlowDuration { get; private set; }
    }
}
