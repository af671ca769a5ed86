/*
 * Converts Unity's Vector4 to and from a JSON object with x, y, z and w properties for Json.NET.
 * WriteJson emits the components in that order, and ReadJson depends on the same order because it
 * skips each property name without reading it. A Vector4 written by WriteJson therefore
 * round-trips, while hand-written JSON with reordered keys loads into the wrong components.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    public class Vector4JsonConverter : JsonConverter
    {
        public Vector4JsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(Vector4);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector4 vec = (Vector4)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vec.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vec.y);
            writer.WritePropertyName("z");
            writer.WriteValue(vec.z);
            writer.WritePropertyName("w");
            writer.WriteValue(vec.w);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Each pair of Read calls skips a name to reach its value. Json.NET boxes floats as
        /// double, while an integer literal comes as long, so each value is converted.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Starts from all zeros; every component is then overwritten.
            Vector4 returnValue = new Vector4();
            reader.Read();
            reader.Read();
            returnValue.x = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.y = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.z = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.w = Convert.ToSingle(reader.Value);
            // Steps onto EndObject so Json.NET continues after this object rather than inside it.
            reader.Read();
            return returnValue;
        }
    }
}
