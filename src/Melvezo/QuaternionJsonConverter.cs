using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    /// <summary>
    /// Stores a Quaternion as {"x","y","z","w"} in that order, which the positional reader depends
    /// on.
    /// </summary>
    public class QuaternionJsonConverter : JsonConverter
    {
        public QuaternionJsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(Quaternion);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Quaternion quat = (Quaternion)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(quat.x);
            writer.WritePropertyName("y");
            writer.WriteValue(quat.y);
            writer.WritePropertyName("z");
            writer.WriteValue(quat.z);
            writer.WritePropertyName("w");
            writer.WriteValue(quat.w);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Each pair of Read calls skips one property name and lands on its value, so fields are
        /// taken strictly as x, y, z, w. A JSON integer such as 1 arrives as long, not double, so
        /// each value is converted rather than cast.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Quaternion returnValue = new Quaternion();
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
            // Moves onto the end object so the outer reader is positioned correctly.
            reader.Read();
            return returnValue;
        }
    }
}
