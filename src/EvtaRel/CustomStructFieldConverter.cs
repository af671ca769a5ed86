/*
 * Does the same raw-value conversion as the class converter, but for value types, including their
 * nullable form. When reading, a null token returns null only when the target is T?. In every
 * other case the raw value is deserialized and passed to T's static FromRawValue, found by
 * reflection. When writing, it emits RawValue, or null for a null value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using System;

namespace EvtaRel
{
    public class CustomStructFieldConverter<T, RawT> : JsonConverter where T : struct, ICustomFieldType<RawT>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CustomStructFieldConverter()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type objectType)
        {
            // Accepting typeof(T?) lets one converter serve both T and Nullable<T> members.
            return objectType == typeof(T) || objectType == typeof(T?);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // reader.Value is null for JSON null and also for tokens such as StartObject. For a
            // non-nullable T the code falls through, and the deserialized raw value goes to
            // FromRawValue whatever it is.
            if (reader.Value == null)
            {
                if (objectType == typeof(T?))
                {
                    return null;
                }
            }
            var data = serializer.Deserialize<RawT>(reader);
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
            // A boxed T always implements the interface, so the cast succeeds for any non-null
            // value.
            RawT raw = (value as ICustomFieldType<RawT>).RawValue;
            writer.WriteValue(raw);
        }
    }
}
