/*
 * Json.NET converter for objects assignable to T that records each object's runtime type in a
 * "$type" property and uses it to rebuild that type on read. On write, the object is serialized
 * through a private serializer, the runtime type's short name is appended, and the result is
 * emitted. On read, the name is joined to T's namespace, resolved with Type.GetType, and the JSON
 * is deserialized into the resolved type.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvtaRel
{
    public class TypeHandlingConverter<T> : JsonConverter
    {
        /// <summary>
        /// Used instead of the serializer passed to WriteJson, so the constructor's settings
        /// control how members are written.
        /// </summary>
        private JsonSerializer serializer;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TypeHandlingConverter()
        {
            this.serializer = JsonSerializer.CreateDefault();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TypeHandlingConverter(JsonSerializerSettings settings)
        {
            this.serializer = JsonSerializer.CreateDefault(settings);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvert(System.Type objectType)
        {
            // Accepts T and any subclass or implementer.
            return typeof(T).IsAssignableFrom(objectType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer_)
        {
            JObject jObject;
            jObject = JObject.FromObject(value, this.serializer);
            // Quoting makes JToken.Parse yield a string token, so a Dog writes "$type": "Dog",
            // without its namespace.
            jObject.Add("$type", JToken.Parse(string.Format("\'{0}\'", value.GetType().Name)));
            jObject.WriteTo(writer, new JsonConverter[0]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer_)
        {
            JObject jObject;
            string typeName;
            string fullTypeName;
            System.Type type;
            jObject = JObject.Load(reader);
            typeName = (string)jObject.Property("$type");
            // With T in EvtaRel and "$type" Dog, this gives "EvtaRel.Dog", so concrete types must
            // share T's namespace.
            fullTypeName = string.Format("{0}.{1}", typeof(T).Namespace, typeName);
            type = System.Type.GetType(fullTypeName);
            return jObject.ToObject(type);
        }
    }
}
