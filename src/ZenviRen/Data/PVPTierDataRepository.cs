/*
 * Loads a name-keyed dictionary of PVP tier records from a bundled resource and answers lookups
 * over it by key, by Index, by category plus Index, and by the neighbouring Index within a
 * category. Load must run before any other method, because each of them reads the dictionary
 * without checking it for null. Ordering by Index is worked out again on each call that needs it.
 */
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System;

namespace ZenviRen.Data
{
    public class PVPTierDataRepository
    {
        private readonly string dataPath;

        private Dictionary<string, PVPTierData> data;

        public PVPTierDataRepository()
        {
            dataPath = "Data/PVPTierData";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(bool force = false)
        {
            // Later calls do nothing unless force is true, which reloads and replaces the whole
            // dictionary.
            if (data != null && force == false)
                return;
            
            data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, PVPTierData>>(dataPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData Last()
        {
            // This throws on an empty dictionary. When several tiers share the highest Index, the
            // sort is stable, so the one enumerated last wins.
            return data.Values.OrderBy(x => x.Index).Last();
        }
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData Find(int index)
        {
            // This returns the first tier in dictionary order with that Index, or null if none has
            // it.
            return data.Values.ToList().Find(_data => _data.Index == index);
        }     
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData Find(string name)
        {
            PVPTierData tier;

            // TryGetValue leaves tier null for a missing name, so a missing name gives null rather
            // than an exception.
            this.data.TryGetValue(name, out tier);
            return tier;
        }  
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData Find(string category, int index)
        {
            var match = data.FirstOrDefault(x=> x.Value.Category == category && x.Value.Index == index);
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, and
            // that is how a miss is told apart from a hit.
            if (match.Key != null)
                return match.Value;
            return null;
        }        
     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData FindPrevTier(PVPTierData tier)
        {
            if (tier == null)
                return null;

            // For example, Index 3 looks up Index 2 in the same category. This gives null when
            // there is no such tier, and it never wraps to another category.
            return Find(tier.Category, tier.Index - 1);
        }
    
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PVPTierData FindNextTier(PVPTierData tier)
        {
            if (tier == null)
                return null;

            return Find(tier.Category, tier.Index + 1);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFirstTier(ZenviRen.Protocol.SeasonRecordRow row)
        {
            // A null row counts as the first tier, but it never counts as the last.
            if (row == null)
                return true;

            // row.tier must be an existing key. The comparison is with the lowest Index across all
            // categories, not just the row's own category.
            return Find(row.tier).Index == data.Values.OrderBy(x => x.Index).First().Index;
        }        
      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsLastTier(ZenviRen.Protocol.SeasonRecordRow row)
        {
            if (row == null)
                return false;

            // This compares with the highest Index across all categories.
            return Find(row.tier).Index == data.Values.OrderBy(x => x.Index).Last().Index;
        }
     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<PVPTierData> GetAllValues()
        {
            return data.Values.OrderBy(x => x.Index).ToList();
        }
     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAllKeys()
        {
            // The keys come back in dictionary order, unsorted, unlike GetAllValues.
            return data.Keys.ToList();
        }
    }
}
