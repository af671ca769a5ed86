/*
 * Stores a leader's on-screen placement twice, once for the My side and once for the Opponent
 * side. Each side has a position, scale, rotation and reversal flag, plus an update string and a
 * confirmed flag; the record also has a name. Instances come either from JSON or from the
 * ten-argument constructor. The constructor sets only the placement values and leaves Name, the
 * update strings and the confirmed flags at their defaults.
 */
using Newtonsoft.Json;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace ZenviRen.Data
{
    public class LeaderOffsetData
    {
        /// <summary>
        /// With no [JsonConstructor] present, Newtonsoft.Json creates the object through this
        /// public parameterless constructor and then sets the private setters marked
        /// [JsonProperty].
        /// </summary>
        public LeaderOffsetData()
        {
        }

        public LeaderOffsetData(float myPositionX, float myPositionY, float myScale, float myRotation, bool myReversal,
            float opponentPositionX, float opponentPositionY, float opponentScale, float opponentRotation, bool opponentReversal)
        {
            // Each position is assembled from separate x and y arguments.
            MyPosition = new Vector2(myPositionX, myPositionY);
            MyScale = myScale;
            MyRotation = myRotation;
            MyReversal = myReversal;
            OpponentPosition = new Vector2(opponentPositionX, opponentPositionY);
            OpponentScale = opponentScale;
            OpponentRotation = opponentRotation;
            OpponentReversal = opponentReversal;
        }

        [JsonProperty]
        public string Name { get; private set; }
        /// <summary>
        /// Both Vector2 positions are read and written through Melvezo.Vector2JsonConverter rather
        /// than the serializer's default handling.
        /// </summary>
        [JsonConverter(typeof(Melvezo.Vector2JsonConverter))]
        [JsonProperty]
        public Vector2 MyPosition { get; private set; }
        [JsonProperty]
        public float MyScale { get; private set; }
        [JsonProperty]
        public float MyRotation { get; private set; }
        [JsonProperty]
        public bool MyReversal { get; private set; }
        [JsonConverter(typeof(Melvezo.Vector2JsonConverter))]
        [JsonProperty]
        public Vector2 OpponentPosition { get; private set; }
        [JsonProperty]
        public float OpponentScale { get; private set; }
        [JsonProperty]
        public float OpponentRotation { get; private set; }
        [JsonProperty]
        public bool OpponentReversal { get; private set; }
        [JsonProperty]
        public string MyUpdatedDate { get; private set; }
        [JsonProperty]
        public string OpponentUpdatedDate { get; private set; }
        [JsonProperty]
        public bool MyConfirmed { get; private set; }
        [JsonProperty]
        public bool OpponentConfirmed { get; private set; }
    }
}
