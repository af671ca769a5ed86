/*
 * Converts PointF to and from a JSON object with x and y number properties for Json.NET. Reading
 * is positional and ignores property names, so the input must list x and then y.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    public class PointFJsonConverter : JsonConverter
    {
        public PointFJsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(PointF);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PointF vec = (PointF)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vec.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vec.y);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            PointF returnValue = PointF.Zero;
            // The reader starts on the StartObject token: the first Read lands on the "x" name and
            // the second on its value. Names are never checked, so {"y":2,"x":1} reads as x=2,
            // y=1.
            reader.Read();
            reader.Read();
            // Json.NET hands floating numbers back as double and integers as long, so convert
            // rather than unbox.
            returnValue.x = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.y = Convert.ToSingle(reader.Value);
            // Moves onto EndObject, leaving the reader on the object's last token as Json.NET
            // expects of a converter.
            reader.Read();
            return returnValue;
        }
    }
}
