/*
 * Loads per-locale name validation patterns, keyed by locale string, from "Data/NameRegexData"
 * once at construction and returns the entry for a requested locale.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using EvtaRel.Data;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Data
{
    public class NameRegexData
    {
        public string Locale { get; set; }
        
        public string NameRegex { get; set; }
        
        public string InputRegex { get; set; }
    }

    public class NameRegexDataRepository
    {
        readonly string dataPath;

        public Dictionary<string, NameRegexData> NameRegexDictionary { get; private set; }

        /// <summary>
        /// 로캘별 이름 규칙 (Data/NameRegexData).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameRegexDataRepository()
        {
            dataPath = "Data/NameRegexData";
            // A null load becomes an empty dictionary, so GetData later fails with
            // KeyNotFoundException, not NullReferenceException.
            NameRegexDictionary = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, NameRegexData>>(dataPath)
                ?? new Dictionary<string, NameRegexData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameRegexData GetData(string locale)
        {
            // Throws KeyNotFoundException for an unknown locale; callers must pass a locale
            // present in the data.
            return NameRegexDictionary[locale];
        }
    }
}
