/*
 * Loads tip sentences keyed by string from the encoded JSON resource named after TipSentenceData,
 * once at construction, and serves key lists and lookups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using IxmeZa;

namespace ZenviRen.Data
{
    public class TipSentenceDataRepository
    {
        private Dictionary<string, TipSentenceData> tipSentenceDataDictionary;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TipSentenceDataRepository()
        {
            Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Initialize()
        {
            // A null load result becomes an empty table, so later lookups never see null.
            tipSentenceDataDictionary = BundleResources.LoadEncodedJson<Dictionary<string, TipSentenceData>>(
                $"Data/{nameof(TipSentenceData)}") ?? new Dictionary<string, TipSentenceData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAllKeys()
        {
            // Returns a copy of the keys.
            return tipSentenceDataDictionary.Keys.ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TipSentenceData GetData(string key)
        {
            // Unknown keys get a new default TipSentenceData rather than null or an exception.
            return tipSentenceDataDictionary.ContainsKey(key) == false
                ? new TipSentenceData()
                : tipSentenceDataDictionary[key];
        }
    }
}
