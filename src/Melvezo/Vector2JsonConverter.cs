using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    /// <summary>
    /// Stores a Vector2 as {"x","y"}; reading depends on that order, not on the names.
    /// </summary>
    public class Vector2JsonConverter : JsonConverter
    {
        public Vector2JsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(Vector2);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector2 vec = (Vector2)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vec.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vec.y);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Each pair of Read calls skips a name and stops on the value. Json.NET reports floats as
        /// double, and an integer literal comes as long, so each value is converted.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Vector2 returnValue = new Vector2();
            reader.Read();
            reader.Read();
            returnValue.x = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.y = Convert.ToSingle(reader.Value);
            // Stops on the end object so the caller's next Read moves past it.
            reader.Read();
            return returnValue;
        }
    }
}
