/*
 * Holds the durations, delays and colors for the battlefield radar presentation, read from JSON
 * through JsonProperty into read-only properties. It keeps separate colors for the player's side
 * and the opponent's.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class BattlefieldRadarPresentationData
    {
        [JsonProperty]
        public float Duration { get; private set; }
        [JsonProperty]
        public float Interval { get; private set; }
        [JsonProperty]
        public float ShowResourceDelay { get; private set; }
        [JsonProperty]
        public Color MyColor { get; private set; }
        [JsonProperty]
        public Color OpponentColor { get; private set; }
        [JsonProperty]
        public float TurnSideEffectDelay { get; private set; }
        [JsonProperty]
        public float CardOutlineEffectDelay { get; private set; }
        /// <summary>
        /// This is a delay for each card, separate from the overall CardOutlineEffectDelay above.
        /// </summary>
        [JsonProperty]
        public float EachCardOutlineDelay { get; private set; }
    }
}
