/*
 * Turns a raw decoration JSON row into a read-only record with an image path, a planar offset
 * stored in a Vector3, and a scale.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class EventModeDecorationData
    {
        [JsonObject(MemberSerialization.Fields)]
        public class RawData
        {
            public readonly string Id;

            public readonly string ImagePath;

            /// <summary>
            /// A JSON null is skipped rather than failing on a non-nullable float, so the offset
            /// stays 0.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public readonly float OffsetX;

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public readonly float OffsetY;

            public readonly float? Scale;
        }

        /// <summary>
        /// 크기가 없으면 1.
        /// </summary>
        public EventModeDecorationData(RawData rawData)
        {
            Id = rawData.Id;
            ImagePath = rawData.ImagePath;
            // Z is always 0, so the offset moves the image only within the plane.
            Offset = new Vector3(rawData.OffsetX, rawData.OffsetY, 0f);
            Scale = rawData.Scale ?? 1f;
        }

        public string Id { get; private set; }
        public string ImagePath { get; private set; }
        public Vector3 Offset { get; private set; }
        public float Scale { get; private set; }
    }
}
