/*
 * Converts BiDictionary values to and from a JSON object holding two plain dictionaries,
 * FirstToSecond and SecondToFirst. WriteJson reads both maps off the value by reflection. ReadJson
 * creates an empty instance, reads the two maps in the same order and sets them back by
 * reflection.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Melvezo
{
    public class BiDictionaryJsonConverter : JsonConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BiDictionaryJsonConverter()
        {
        }

        public override bool CanConvert(Type type)
        {
            return type.IsGenericOf(typeof(BiDictionary<,>));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var firstToSecond = Reflection.Get(value, "FirstToSecond");
            var secondToFirst = Reflection.Get(value, "SecondToFirst");

            writer.WriteStartObject();
            writer.WritePropertyName("FirstToSecond");
            serializer.Serialize(writer, firstToSecond);
            writer.WritePropertyName("SecondToFirst");
            serializer.Serialize(writer, secondToFirst);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Needs a public parameterless constructor on the BiDictionary type; both maps are
            // replaced below rather than filled in.
            var result = Activator.CreateInstance(objectType);

            var arguments = objectType.GetGenericArguments();
            var firstType = arguments[0];
            var secondType = arguments[1];
            // Read sequence: from the outer StartObject to the FirstToSecond name, then to the
            // inner dictionary's start; Deserialize stops on that dictionary's end, and the same
            // pair repeats for SecondToFirst. Property names are never checked, so they must come
            // in the order WriteJson writes them.
            reader.Read();

            reader.Read();
            var firstToSecond =
                    serializer.Deserialize(reader, typeof(Dictionary<,>).MakeGenericType(new[] { firstType, secondType }));
            reader.Read();

            reader.Read();
            var secondToFirst =
                    serializer.Deserialize(reader, typeof(Dictionary<,>).MakeGenericType(new[] { secondType, firstType }));
            // Leaves the reader on the outer EndObject, where Json.NET expects a converter to
            // stop.
            reader.Read();

            Reflection.Set(result, "FirstToSecond", firstToSecond);
            Reflection.Set(result, "SecondToFirst", secondToFirst);
            return result;
        }
    }
}
