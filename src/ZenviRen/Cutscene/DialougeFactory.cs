/*
 * Loads, parses and saves lists of cutscene takes as JSON, and frames a take list with opening and
 * closing takes. Take lists pass through TypeHandlingConverter<TakeBase> in both directions so
 * each entry keeps its concrete take type, and saving drops null fields. AdjustTakes reads the dim
 * flags from a leading DialogueSetting and returns a new list bracketed by Start and End.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Cutscene.Take;
using static ZenviRen.Data.DB;
using EvtaRel;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    using Start = ZenviRen.Cutscene.Take.Start;
    using End = ZenviRen.Cutscene.Take.End;
    public static class DialougeFactory
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<TakeBase> CreateTakes(string jsonPath)
        {
            return BundleResources.LoadJson<List<TakeBase>>(jsonPath, new TypeHandlingConverter<TakeBase>());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> DialoguesJsonParse(int stageID)
        {
            var path = UnityPath.UnityCombine("Data/Scenario/Stage", $"Dialogue_{stageID}");
            var textAsset = BundleResources.LoadEncodedText(path);
            // Missing or empty text yields an empty dictionary rather than going to the JSON
            // parser.
            if (textAsset.IsNullOrEmpty())
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(textAsset);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<TakeBase> CreateTakesWithJsonString(string jsonString)
        {
            return JsonConvert.DeserializeObject<List<TakeBase>>(jsonString, new TypeHandlingConverter<TakeBase>());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteTakesAsFile(List<TakeBase> takes, string jsonPath)
        {
            var jsonString = GetJsonStringFromTakes(takes);
            // The .json extension is appended here, so jsonPath is passed without it.
            ResourcesEx.SaveTextFile($"{jsonPath}.json", jsonString);
        }

        /// <summary>
        /// null 항목을 제외한 직렬화
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetJsonStringFromTakes(List<TakeBase> takes)
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(takes, Formatting.None, new TypeHandlingConverter<TakeBase>(settings));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<TakeBase> AdjustTakes(List<TakeBase> takes)
        {
            // Both dims default to on, and only a DialogueSetting that is the very first take can
            // turn them off.
            bool dimStart = true, dimEnd = true;
            if (takes.Count > 0)
            {
                if (takes[0] is DialogueSetting setting)
                {
                    dimStart = setting.UseDimStart;
                    dimEnd = setting.UseDimEnd;
                }
            }

            var adjusted = new List<TakeBase>(takes.Count);
            adjusted.Add(new Start(dimStart));
            // This appends an End to the caller's list, and the loop below stops at Count - 1, so
            // that End is not copied. With 3 takes, the list grows to 4, indices 0 to 2 are
            // copied, and the result is Start, t0, t1, t2, End(dimEnd), 5 entries in all. An empty
            // list gives just Start and End.
            takes.Add(new End());
            for (int i = 0; i < takes.Count - 1; ++i)
            {
                adjusted.Add(takes[i]);
            }

            adjusted.Add(new End(dimEnd));
            return adjusted;
        }
    }
}
