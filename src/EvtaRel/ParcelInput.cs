/*
 * Holds a sequence of string arrays and stores it as a compact JSON object with a single "Data"
 * array; for example, Data [["a","b"]] becomes {"Data":[["a","b"]]}. RawValue rebuilds that text
 * on every read by enumerating Data again, and FromRawValue reverses the conversion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;

namespace EvtaRel
{
    [JsonConverter(typeof(CustomClassFieldConverter<ParcelInput, string>))]
    public class ParcelInput : ICustomFieldType<string>    
    {
        [JsonProperty]
        public readonly IEnumerable<string[]> Data;
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParcelInput(IEnumerable<string[]> data)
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
        public static ParcelInput FromRawValue(string strValue)
        {
            if(strValue.FirstOrDefault() == '"') // JSON에 필드 값이 어떤 이유로 문자열 형태가 되면 한번씩 벗겨줌
                strValue = JsonConvert.DeserializeObject<string>(strValue);

            // After any unwrapping, the text must parse as a JSON object; if the object has no
            // Data key, dataObject is null and the next line throws.
            JObject jobject = JObject.Parse(strValue);
            var dataObject = jobject.GetValue(nameof(Data));

            return new ParcelInput(JsonConvert.DeserializeObject<IEnumerable<string[]>>(dataObject.ToString()));
        }
    }
}
