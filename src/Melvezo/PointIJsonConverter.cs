/*
 * Converts PointI to and from a JSON object with integer x and y properties for Json.NET, reading
 * the two values by position rather than by name.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    public class PointIJsonConverter : JsonConverter
    {
        public PointIJsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(PointI);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PointI vec = (PointI)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vec.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vec.y);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            PointI returnValue = PointI.Zero;
            reader.Read();
            reader.Read();
            // Json.NET reports an integer as a boxed long, which must be unboxed as long before it
            // is narrowed. A value such as 1.5 arrives as a double, and the unbox throws
            // InvalidCastException.
            returnValue.x = (System.Int32)(long)reader.Value;
            reader.Read();
            reader.Read();
            returnValue.y = (System.Int32)(long)reader.Value;
            reader.Read();
            return returnValue;
        }
    }
}
