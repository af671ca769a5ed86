/*
 * Lets Json.NET read and write any GuildChatItem as the plain ChatItem it wraps. Reading
 * deserializes a ChatItem and passes it to GuildChatItem.Cast to get the typed subclass. Writing
 * emits only RawItem, so the JSON has the same shape as a ChatItem and reads back through Cast.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvtaRel
{
    public class GuildChatItemConverter : JsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GuildChatItemConverter()
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CanConvert(Type objectType)
        {
            return typeof(GuildChatItem).IsAssignableFrom(objectType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
            // A JSON null gives a null item, which is returned as null without calling Cast.
            var item = serializer.Deserialize<ChatItem>(reader);
            if (item == null)
            {
                return null;
            }
            return GuildChatItem.Cast(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                // Writes a JSON null so that a null item round-trips to null through ReadJson.
                serializer.Serialize(writer, null);
                return;
            }
            
            // Only the wrapped raw item is written; the typed view holds no other state to save.
            var item = (value as GuildChatItem).RawItem;
            var obj = JObject.FromObject(item);
            obj.WriteTo(writer);
        }
    }

}
