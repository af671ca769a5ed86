/*
 * Holds timing and idle-tween settings for a card-get presentation, filled from JSON by
 * Newtonsoft, which writes the private setters because each property carries JsonProperty.
 */
namespace ZenviRen.Data
{
    using Newtonsoft.Json;
    using UnityEngine;

    public class CardGetPresentationData
    {
        [JsonProperty]
        public float PlayCardGetStartTime { get; private set; }

        [JsonProperty]
        public float StartWhiteFadeInDuration { get; private set; }

        [JsonProperty]
        public float IdleTweenDuration { get; private set; }

        [JsonProperty]
        public DG.Tweening.Ease IdleTweenEase { get; private set; }

        [JsonProperty]
        public DG.Tweening.LoopType IdleTweenLoopType { get; private set; }

        /// <summary>
        /// The scale is read through the Melvezo Vector3 converter instead of Newtonsoft's default
        /// object handling.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(Melvezo.Vector3JsonConverter))]
        public Vector3 IdleTweenScale { get; private set; }
    }
}
