/*
 * Converts RectI to and from a JSON object with integer left, top, right and bottom properties for
 * Json.NET. Writing uses that fixed order, and reading depends on it: values are taken by position
 * and the names are skipped without being checked.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    public class RectIJsonConverter : JsonConverter
    {
        public RectIJsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(RectI);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            RectI rect = (RectI)value;
            writer.WriteStartObject();
            writer.WritePropertyName("left");
            writer.WriteValue(rect.left);
            writer.WritePropertyName("top");
            writer.WriteValue(rect.top);
            writer.WritePropertyName("right");
            writer.WriteValue(rect.right);
            writer.WritePropertyName("bottom");
            writer.WriteValue(rect.bottom);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            RectI returnValue = RectI.ZeroRect;
            reader.Read();
            reader.Read();
            // Unboxing as long matches how Json.NET boxes integers. The narrowing cast is
            // unchecked by default, so 2147483648 would become -2147483648.
            returnValue.left = (System.Int32)(long)reader.Value;
            reader.Read();
            reader.Read();
            returnValue.top = (System.Int32)(long)reader.Value;
            reader.Read();
            reader.Read();
            returnValue.right = (System.Int32)(long)reader.Value;
            reader.Read();
            reader.Read();
            returnValue.bottom = (System.Int32)(long)reader.Value;
            // Leaves the reader on EndObject so the serializer resumes after this object.
            reader.Read();
            return returnValue;
        }
    }
}
