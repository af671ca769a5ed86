/*
 * Newtonsoft converter that writes any List2D<T> as an object with width, height and rawList, and
 * rebuilds it on reading. WriteJson fetches the three members from the instance by name and lets
 * the serializer write the list. ReadJson creates an empty instance, reads the members back in the
 * same fixed order and stores them by name.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace Melvezo {
    public class List2DJsonConverter : JsonConverter {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type type) {
            return type.IsGenericOf(typeof(List2D<>));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            int width = value.Get<int>("width");
            int height = value.Get<int>("height");
            object rawList = value.Get("rawList");

            writer.WriteStartObject();

            writer.WritePropertyName("width"); writer.WriteValue(width);
            writer.WritePropertyName("height"); writer.WriteValue(height);
            writer.WritePropertyName("rawList"); serializer.Serialize(writer, rawList);

            writer.WriteEndObject();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null)
                return null;

            object returnValue = Activator.CreateInstance(objectType);

            Type[] genericArgs = objectType.GetGenericArguments();
            Type valueType = genericArgs[0];

            // Relies on WriteJson's property order: starting from StartObject, each pair of Reads
            // steps over a property name onto its value. Integers arrive boxed as long, hence the
            // double cast.
            reader.Read(); reader.Read();
            int width = (int)(long)reader.Value;
            reader.Read(); reader.Read();
            int height = (int)(long)reader.Value;
            reader.Read(); reader.Read();
            object rawList = serializer.Deserialize(reader, typeof(System.Collections.Generic.List<>).MakeGenericType(valueType));
            // Moves from the list's EndArray onto the object's EndObject, where Newtonsoft expects
            // a converter to leave the reader.
            reader.Read();

            returnValue.Set("width", width);
            returnValue.Set("height", height);
            returnValue.Set("rawList", rawList);

            return returnValue;
        }
    }
}
