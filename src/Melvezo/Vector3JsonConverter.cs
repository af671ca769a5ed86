/*
 * Converts Unity's Vector3 to and from a JSON object with x, y and z properties for Json.NET.
 * Reading walks the tokens by position, so the properties must appear in x, y, z order with no
 * extra properties among them.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    public class Vector3JsonConverter : JsonConverter
    {
        public Vector3JsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(Vector3);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector3 vec = (Vector3)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(vec.x);
            writer.WritePropertyName("y");
            writer.WriteValue(vec.y);
            writer.WritePropertyName("z");
            writer.WriteValue(vec.z);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Vector3 returnValue = new Vector3();
            reader.Read();
            reader.Read();
            // Convert.ToSingle accepts both the double that Json.NET gives for 1.5 and the long it
            // gives for 1, whereas a direct unbox to float would throw.
            returnValue.x = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.y = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.z = Convert.ToSingle(reader.Value);
            reader.Read();
            return returnValue;
        }
    }
}
