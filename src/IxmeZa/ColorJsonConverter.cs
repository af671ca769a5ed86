/*
 * Newtonsoft JSON converter that writes a Unity Color as an object of r, g, b and a float
 * properties and reads it back by position. WriteJson and ReadJson must stay in step, since
 * reading relies on the order WriteJson emits.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace IxmeZa
{
    public class ColorJsonConverter : JsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(System.Type type)
        {
            return type == typeof(Color);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Color color = (Color)value;

            writer.WriteStartObject();

            writer.WritePropertyName("r");
            writer.WriteValue(color.r);
            writer.WritePropertyName("g");
            writer.WriteValue(color.g);
            writer.WritePropertyName("b");
            writer.WriteValue(color.b);
            writer.WritePropertyName("a");
            writer.WriteValue(color.a);

            writer.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            Color color = new Color();

            // The reader starts on StartObject; each pair of Read calls steps over a property name
            // onto its value, so names are skipped, not matched, and input must list r, g, b, a in
            // that order.
            reader.Read();
            reader.Read();
            // Converts whether the reader returns the value as floating point or, for an
            // integer literal such as 1, as a long.
            color.r = System.Convert.ToSingle(reader.Value);

            reader.Read();
            reader.Read();
            color.g = System.Convert.ToSingle(reader.Value);

            reader.Read();
            reader.Read();
            color.b = System.Convert.ToSingle(reader.Value);

            reader.Read();
            reader.Read();
            color.a = System.Convert.ToSingle(reader.Value);
            // Moves onto EndObject so the serializer resumes after this object.
            reader.Read();

            return color;
        }
    }
}
