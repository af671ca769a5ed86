/*
 * Serializes any object to indented or compact JSON, or to Base64-encoded BSON, with a contract
 * resolver that exposes every instance property and field, public or not. TypeNameHandling.All
 * writes type names into the output, so polymorphic members can be read back as their concrete
 * types.
 */
using System;
using System.Collections.Generic;
using Instruction = EvtaRel.Duel.Scenario.Instruction;
using Condition = EvtaRel.Duel.Scenario.Condition;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json.Serialization;
using System.Runtime.CompilerServices;
using System.IO;
using Newtonsoft.Json.Bson;

namespace ZenviRen
{
    public static class SerializeAllFields
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertToJson(object o, bool indented = true)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new AllFieldsContractResolver();
            settings.TypeNameHandling = TypeNameHandling.All;
            var serializerSettings = settings;
            if (indented == true)
            {
                serializerSettings.Formatting = Formatting.Indented;
            }

            return JsonConvert.SerializeObject(o, serializerSettings);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertToBase64Encoded(object o, bool indented = true)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.ContractResolver = new AllFieldsContractResolver();
            serializer.TypeNameHandling = TypeNameHandling.All;

            // byte配列にしてから、Base64エンコード
            var jsonByte = new MemoryStream();
            var writer = new BsonWriter(jsonByte);
            serializer.Serialize(writer, o);


            // Serialize writes the binary BSON document into the memory stream, and the whole
            // buffer is then returned as Base64 text.
            return Convert.ToBase64String(jsonByte.ToArray());
        }
    }

    public class AllFieldsContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Properties and fields are gathered by reflection with both public and non-public
            // instance flags, so private state is included. Each member is turned into a
            // JsonProperty by the default resolver before the two sequences are joined.
            var properties = type.GetProperties(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
            ).Select(
                p => base.CreateProperty(p, memberSerialization)
            ).Union(
                type.GetFields(
                   BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
               ).Select(
                f => base.CreateProperty(f, memberSerialization)
            )
            ).ToList<JsonProperty>();

            // Every member is forced to be readable and writable, so members without a public
            // getter or setter, and readonly fields, still take part in writing and reading JSON.
            properties.ForEach(
                p =>
                {
                    p.Writable = true;
                    p.Readable = true;
                });

            return properties;
        }
    }
}
