using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Melvezo
{
    /// <summary>
    /// Writes a RectF as left, top, right, bottom; the reader takes the values in exactly that
    /// order and ignores the names.
    /// </summary>
    public class RectFJsonConverter : JsonConverter
    {
        public RectFJsonConverter()
        {
        }
        public override bool CanConvert(Type type)
        {
            return type == typeof(RectF);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            RectF rectf = (RectF)value;
            writer.WriteStartObject();
            writer.WritePropertyName("left");
            writer.WriteValue(rectf.left);
            writer.WritePropertyName("top");
            writer.WriteValue(rectf.top);
            writer.WritePropertyName("right");
            writer.WriteValue(rectf.right);
            writer.WritePropertyName("bottom");
            writer.WriteValue(rectf.bottom);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Positional read: each pair of Read calls moves from the previous value past a property
        /// name to the next value. A value written as a JSON integer arrives as long, so each value
        /// is converted rather than unboxed as double.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            RectF returnValue = RectF.ZeroRect;
            reader.Read();
            reader.Read();
            returnValue.left = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.top = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.right = Convert.ToSingle(reader.Value);
            reader.Read();
            reader.Read();
            returnValue.bottom = Convert.ToSingle(reader.Value);
            // Consumes the end object so the caller's reader is left after this object.
            reader.Read();
            return returnValue;
        }
    }
}
