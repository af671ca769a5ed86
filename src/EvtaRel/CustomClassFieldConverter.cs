/*
 * A Newtonsoft.Json converter for reference types that wrap a raw value through ICustomFieldType.
 * When writing, it emits RawValue directly. When reading, it first deserializes a RawT and then
 * calls T's public static FromRawValue, found by reflection, to get the matching instance. JSON
 * null maps to a null object in both directions.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;

namespace EvtaRel
{
    public class CustomClassFieldConverter<T, RawT> : JsonConverter where T : class, ICustomFieldType<RawT>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CustomClassFieldConverter()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type objectType)
        {
            // Matches T exactly, so types derived from T are not handled by this converter.
            return objectType == typeof(T);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            RawT data = serializer.Deserialize<RawT>(reader);
            if (data == null)
            {
                return null;
            }
            // FlattenHierarchy lets the lookup find a static FromRawValue declared on a base class
            // such as EnumImpl as well as one on T.
            System.Reflection.MethodInfo methodInfo = typeof(T).GetMethod("FromRawValue", System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            return methodInfo.Invoke(null, new object[] { data });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // The value must implement ICustomFieldType<RawT>. Its raw value is written as a plain
            // JSON value, not as an object.
            RawT raw = (value as ICustomFieldType<RawT>).RawValue;
            writer.WriteValue(raw);
        }
    }
}
