/*
 * Keeps a per-Source registry of effect prefab names with pool counts, read from a JSON asset when
 * the class is first used, and prepares effect pools for a source's entries either in one call or
 * as a coroutine that yields once per prefab. Both preload entry points do nothing when the device
 * reports less than 2048 MB of system memory. Separately, for a card name, it walks the card's
 * combat presentation prefabs and its trigger prefabs and passes each prefab name to a pool call
 * that either prepares or unloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ZenviRen.Data;
using EvtaRel.Data;

using Melvezo;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Presentation
{
    using static ZenviRen.Data.DB;
    public static partial class EffectPreload
    {
        #region DATA



        /// <summary>
        /// Each value's integer is used as the index into registeredPreloads, so the declaration
        /// order must match the order of the per-source tables.
        /// </summary>
        public enum Source
        {
            Always, Scene, Leader, Card
        }



        private partial class PreloadData
        {
            /// <summary>
            /// Outer list is indexed by (int)Source; each element maps a scope key to a
            /// prefab-name-to-count table, and a list shorter than the enum count makes lookups for
            /// later sources throw.
            /// </summary>
            [JsonProperty]
            private readonly List<Dictionary<string, Dictionary<string, int>>> registeredPreloads;



            #region 초기화

            /// <summary>
            /// Nothing registered: one empty scope table per Source.
            /// </summary>
            public PreloadData()
                : this(Enum.GetValues(typeof(Source)).Cast<Source>().Select(_ => new Dictionary<string, Dictionary<string, int>>()).ToList())
            {
            }

            [JsonConstructor]
            public PreloadData(List<Dictionary<string, Dictionary<string, int>>> registeredPreloads)
            {
                // Copies only the outer list, so the inner dictionaries passed in stay shared with
                // the caller.
                this.registeredPreloads = new List<Dictionary<string, Dictionary<string, int>>>(registeredPreloads);
            }



            /// <summary>
            /// Non-Always sources silently ignore a null key; Always with no key is stored under
            /// the empty-string scope. A name already in the scope keeps its existing count, while
            /// a new name starts at 1.
            /// </summary>
            public void Register(string effectPrefabName, Source source, string sourceKey = null)
            {
                if (source != Source.Always)
                {
                    if (sourceKey == null)
                        return;
                }

                var scopeKey = sourceKey ?? string.Empty;
                var scope = registeredPreloads[(int)source];
                if (scope.ContainsKey(scopeKey) == false)
                    scope.Add(scopeKey, new Dictionary<string, int>());

                var values = scope[scopeKey];
                if (values.ContainsKey(effectPrefabName) == false)
                    values.Add(effectPrefabName, 1);
            }
            #endregion



            #region 로딩

            /// <summary>
            /// Yielding null after each PreparePool spreads the work over frames, so three
            /// collected prefabs take at least three frames when run as a Unity coroutine.
            /// </summary>
            static private IEnumerator PreloadAsyncInternal(List<KeyValuePair<string, int>> values)
            {
                foreach (var value in values)
                {
                    EffectPrefabPool.PreparePool(value.Key, value.Value);
                    yield return null;
                }
            }



            static private void PreloadSyncInternal(List<KeyValuePair<string, int>> values)
            {
                foreach (var value in values)
                    EffectPrefabPool.PreparePool(value.Key, value.Value);
            }



            /// <summary>
            /// Flattens one scope's table into name/count pairs appended to collected.
            /// </summary>
            static private void Collect(string key, Dictionary<string, int> values, List<KeyValuePair<string, int>> collected, List<string> removes)
            {
                foreach (var value in values)
                    collected.Add(new KeyValuePair<string, int>(value.Key, value.Value));
            }



            /// <summary>
            /// A null or empty sourceKey gathers every scope of the source; otherwise only that
            /// scope, and an unknown key gathers nothing. A name registered in two scopes is
            /// collected twice, so its pool is prepared twice.
            /// </summary>
            public IEnumerator PreloadAsync(Source source, string sourceKey = null)
            {
                var removes = new List<string>();
                var collected = new List<KeyValuePair<string, int>>();
                if (sourceKey.IsNullOrEmpty())
                {
                    foreach (var item in registeredPreloads[(int)source])
                        Collect(item.Key, item.Value, collected, removes);
                }

                else
                {
                    if (registeredPreloads[(int)source].TryGetValue(sourceKey, out var values))
                        Collect(sourceKey, values, collected, removes);
                }

                foreach (var remove in removes)
                    registeredPreloads[(int)source].Remove(remove);

                // Yielding the nested enumerator lets a Unity coroutine run it to completion
                // before this one finishes.
                yield return PreloadAsyncInternal(collected);
            }



            /// <summary>
            /// Same scope selection as PreloadAsync, but every pool is prepared before the method
            /// returns.
            /// </summary>
            public void Preload(Source source, string sourceKey = null)
            {
                var removes = new List<string>();
                var collected = new List<KeyValuePair<string, int>>();
                if (sourceKey.IsNullOrEmpty())
                {
                    foreach (var item in registeredPreloads[(int)source])
                        Collect(item.Key, item.Value, collected, removes);
                }

                else
                {
                    if (registeredPreloads[(int)source].TryGetValue(sourceKey, out var values))
                        Collect(sourceKey, values, collected, removes);
                }

                foreach (var remove in removes)
                    registeredPreloads[(int)source].Remove(remove);

                PreloadSyncInternal(collected);
            }
            #endregion
        }
        #endregion



        static private int asyncLoadingCount = 0;
        static private readonly string preloadAssetPath = "Data/EffectPreloadData.json";
        static private PreloadData preloadData;
        static public int AsyncLoadingCount => EffectPreload.asyncLoadingCount;



        /// <summary>
        /// Runs before any static member is used, so preloadData is non-null by the time a preload
        /// method reads it.
        /// </summary>
        static EffectPreload()
        {
            LoadRegisteredPreloads();
        }



        /// <summary>
        /// SystemInfo.systemMemorySize is in megabytes; a device reporting 1024 ends the coroutine
        /// at once, while 2048 or more proceeds.
        /// </summary>
        static public IEnumerator PreloadAsync(Source source, string sourceKey = null)
        {
            // SystemInfo.systemMemorySize 물리 메모리 측정치
            if (2048 > SystemInfo.systemMemorySize)
                yield break;

            yield return preloadData.PreloadAsync(source, sourceKey);
        }



        static public void Preload(Source source, string sourceKey = null)
        {
            if (2048 > SystemInfo.systemMemorySize)
                return;

            preloadData.Preload(source, sourceKey);
        }



        /// <summary>
        /// A throwing load logs only the stack trace and leaves preloadData unchanged, so a failed
        /// reload keeps any earlier data; a first-time failure or a null result falls back to an
        /// empty registry.
        /// </summary>
        static public void LoadRegisteredPreloads()
        {
            try
            {
                preloadData = BundleResources.LoadJson<PreloadData>(preloadAssetPath);
            }
            catch (Exception exception)
            {
                Debug.LogWarning(exception.StackTrace);
            }

            preloadData = preloadData == null ? new PreloadData() : preloadData;
        }



        /// <summary>
        /// isEtb picks which triggers are prepared along with all combat prefabs; see
        /// CallPerTriggerPrefab for the split.
        /// </summary>
        static public void TryLoadCardEffects(string cardName, bool isEtb)
        {
            CallPerCombatPrefab(cardName, EffectPrefabPool.TryPrepare);
            CallPerTriggerPrefab(cardName, isEtb, EffectPrefabPool.TryPrepare);
        }



        static public void TryUnloadCardEffects(string cardName, bool isEtb)
        {
            CallPerCombatPrefab(cardName, EffectPrefabPool.TryUnload);
            CallPerTriggerPrefab(cardName, isEtb, EffectPrefabPool.TryUnload);
        }



        /// <summary>
        /// Visits prefabs from both the character and the leader combat presentation, calling once
        /// per entry without removing duplicates.
        /// </summary>
        static private void CallPerCombatPrefab(string cardName, Action<string> call)
        {
            var cardPresentataionData = CardDataRepository.GetCardPresentationData(cardName);
            var combatData = cardPresentataionData.CombatData;
            foreach (var prefab in GetCombatPrefabs(combatData.CombatCharacterPresName))
                call(prefab.Prefab);
            foreach (var prefab in GetCombatPrefabs(combatData.CombatLeaderPresName))
                call(prefab.Prefab);
        }



        /// <summary>
        /// Returns the values of the combat presentation's Prefab table, whose Prefab field holds
        /// the name passed on.
        /// </summary>
        static private List<TriggerPrefab> GetCombatPrefabs(string combatPresentationName)
        {
            var combatPresentationData = CardDataRepository.GetCombatPresentationData(combatPresentationName);
            return combatPresentationData.Prefab.Values.ToList();
        }



        /// <summary>
        /// With isEtb true only EnterTheBattlefield triggers are visited; with false, every other
        /// trigger except LeaderSkill. Triggers whose presentation data or prefab table is null are
        /// skipped.
        /// </summary>
        static private void CallPerTriggerPrefab(string cardName, bool isEtb, Action<string> call)
        {
            var cardPresentataionData = CardDataRepository.GetCardPresentationData(cardName);
            foreach (var trigger in cardPresentataionData.Trigger)
            {
                if (isEtb)
                {
                    if (trigger.TriggerType != TriggerType.EnterTheBattlefield)
                        continue;
                }
                else
                {
                    if (trigger.TriggerType == TriggerType.EnterTheBattlefield)
                        continue;
                    if (trigger.TriggerType == TriggerType.LeaderSkill)
                        continue;
                }

                var triggerPresentationData = CardDataRepository.GetTriggerPresentationData(trigger.GetPresentationName());
                if (triggerPresentationData == null)
                    continue;
                var triggerPrefabs = triggerPresentationData.TriggerPrefab;
                if (triggerPrefabs == null)
                    continue;
                foreach (var triggerPrefab in triggerPrefabs)
                    call(triggerPrefab.Value.Prefab);
            }
        }
    }
}
