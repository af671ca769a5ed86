/*
 * Builds each take from its JSON object by looking up the class named in TakeName, and records
 * where in the JSON the take came from.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;

namespace ZenviRen.StageFactory
{
    public class WaveTakeBaseConverter : CustomCreationConverter<WaveTakeBase>
    {
        string jsonPath;

        public WaveTakeBaseConverter(string jsonPath_)
        {
            jsonPath = jsonPath_;
        }

        public override WaveTakeBase Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
			JObject jo = JObject.Load(reader);
			string className = (string)jo.Property("TakeName");

			// TakeName must match a class nested in WaveDataLoader, e.g. "WavePlan" becomes
			// "ZenviRen.StageFactory.WaveDataLoader+WavePlan".
			className = typeof(WaveDataLoader).FullName + "+" + className;
			Type t = Type.GetType(className);
			var target = jo.ToObject(t);

			var path = reader.Path;
			// Numbers in the reader path are padded to three digits, so "[7]" becomes "[007]";
			// longer numbers stay as they are.
			path = Regex.Replace(path, @"(\d+)", m => m.Value.PadLeft(3, '0'));

			((WaveTakeBase)target).SetPath(this.jsonPath + "/" + path + t.Name);

			return target;
		}
	}
}
