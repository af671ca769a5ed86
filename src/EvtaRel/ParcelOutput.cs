/*
 * Builds a list of string arrays, one per Add call, and stores it as a compact JSON object with a
 * single "Data" array. The parameterless constructor starts with an empty list, so Add works at
 * once, and RawValue then gives {"Data":[]}. FromRawValue parses that text back into a new
 * ParcelOutput.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;

namespace EvtaRel
{
    [JsonConverter(typeof(CustomClassFieldConverter<ParcelOutput, string>))]
    public class ParcelOutput : ICustomFieldType<string>    
    {
        [JsonProperty]
        public readonly List<string[]> Data;
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParcelOutput() : this(new List<string[]>())
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParcelOutput(List<string[]> data)
        {
            this.Data = data;
        }
        

        public string RawValue 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                JObject jobject = new JObject();
                jobject.Add(nameof(Data), JArray.FromObject(Data));
                return jobject.ToString(Formatting.None);
            }
                    
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParcelOutput FromRawValue(string strValue)
        {
            JObject jobject = JObject.Parse(strValue);
            var dataObject = jobject.GetValue(nameof(Data));

            return new ParcelOutput(JsonConvert.DeserializeObject<List<string[]>>(dataObject.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(params string[] args)
        {
            Data.Add(args);
        }
    }
}
