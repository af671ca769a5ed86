using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using EvtaRel.Data;
using Melvezo.Core.Base;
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

    /// <summary>
    /// Per-locale name patterns; GetData throws for a locale with no entry.
    /// </summary>
    public class NameRegexDataRepository
    {
        readonly string dataPath;

        public Dictionary<string, NameRegexData> NameRegexDictionary { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameRegexData GetData(string locale)
        {
            return NameRegexDictionary[locale];
        }
    }
}
