/*
 * Holds presentation tuning values read from JSON. These are card fade-in, wait and fade-out
 * durations, a summon delay, a battlefield winning point, a speech bubble offset, and speech
 * delays and gap. Setters are private, so values come only from deserialization.
 */
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class CommonPresentationData
    {
        /// <summary>
        /// [JsonProperty] lets Newtonsoft.Json write the private setter; without it the property
        /// stays 0.
        /// </summary>
        [JsonProperty]
        [LineHeader("카드 중앙에 보이기")]
        public float ShowCenterCardFadeInDuration { get; private set; }

        [JsonProperty]
        public float ShowCenterCardWaitDuration { get; private set; }

        [JsonProperty]
        public float ShowCenterCardFadeOutDuration { get; private set; }

        [JsonProperty]
        [LineHeader("초기 세팅 관련")]
        public float MultipleCharacterSummonDelay { get; private set; }

        [JsonProperty]
        [LineHeader("음악 관련")]
        public float BattlefieldWinningPoint { get; private set; }

        /// <summary>
        /// Vector2 is read through Vector2JsonConverter instead of default member mapping.
        /// </summary>
        [JsonConverter(typeof(Vector2JsonConverter))]
        [JsonProperty]
        [LineHeader("캐릭터 대화 상자")]
        public Vector2 SpeechBubbleOffset { get; private set; }

        [JsonProperty]
        [LineHeader("스테이지 시작 창 말풍선")]
        public float TrialSpeechDelay { get; private set; }

        [JsonProperty]
        public float CampaignMySpeechDelay { get; private set; }
        
        [JsonProperty]
        public float CampaignOpponentSpeechDelay { get; private set; }

        [JsonProperty]
        public float CampaignSpeechGap { get; private set; }
    }
}
