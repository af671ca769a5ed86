/*
 * Defines a generic base that keeps a selected enum value and a per-enum data dictionary, plus its
 * melee form. JSON construction passes string keys through the base's parsing helpers, which drop
 * names the enum does not define. Lookups go through GetData. On a miss it falls back to the melee
 * dictionary of the card presentation data keyed "Default", and it can copy that fallback entry
 * into the instance's own dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data
{
    public abstract class SelectableDataContainer<TEnum, TData>
    {
        protected SelectableDataContainer()
        {
        }

        /// <summary>
        /// Returns defaultValue when enumStr is null or is not an exact member name. Enum.IsDefined
        /// with a string matches names only, so "Foo" and a numeric string such as "1" both yield
        /// defaultValue.
        /// </summary>
        protected TEnum TryToParse(string enumStr, TEnum defaultValue)
        {
            TEnum type = defaultValue;
            if (enumStr != null && System.Enum.IsDefined(typeof(TEnum), enumStr))
            {
                type = (TEnum)System.Enum.Parse(typeof(TEnum), enumStr);
            }
            return type;
        }

        /// <summary>
        /// Builds a new enum-keyed dictionary and skips string keys that are not member names. A
        /// null input gives an empty dictionary, never null, so the subclass setters always have a
        /// dictionary to write into. If two names alias one enum value, the one enumerated later
        /// wins.
        /// </summary>
        protected Dictionary<TEnum, TData> TryToParseDictionary(Dictionary<string, TData> dictionary)
        {
            var result = new Dictionary<TEnum, TData>();
            if (dictionary != null)
            {
                foreach (var key in dictionary.Keys)
                {
                    if (System.Enum.IsDefined(typeof(TEnum), key))
                    {
                        var enumType = (TEnum)System.Enum.Parse(typeof(TEnum), key);
                        result[enumType] = dictionary[key];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the instance dictionary first. On a miss it reads the fallback dictionary, and if
        /// that also lacks the key it creates a fresh TData there, so the call can change the
        /// fallback dictionary itself. With ifDefaultRestore the same object is also stored here,
        /// so edits made through either dictionary reach one shared object.
        /// </summary>
        public TData GetData(TEnum type, bool ifDefaultRestore = false)
        {
            var dictionary = GetDictioanry();
            if (dictionary.ContainsKey(type) == false)
            {
                var defaultDictionary = GetDefaultDictioanry();
                if (defaultDictionary.ContainsKey(type) == false)
                {
                    defaultDictionary[type] = System.Activator.CreateInstance<TData>();
                }

                var result = defaultDictionary[type];
                if (ifDefaultRestore)
                {
                    dictionary[type] = result;
                }
                return result;
            }
            else
            {
                return dictionary[type];
            }
        }

        protected abstract Dictionary<TEnum, TData> GetDictioanry();

        protected abstract Dictionary<TEnum, TData> GetDefaultDictioanry();
    }

    public class MeleeData : SelectableDataContainer<MeleeAttackType, MeleeAttack>
    {
        [JsonConstructor]
        public MeleeData(string meleeAttackType, Dictionary<string, MeleeAttack> meleeDataDictionary)
        {
            // A missing or unrecognized type string becomes MeleeAttackType.Default.
            MeleeAttackType = TryToParse(meleeAttackType, MeleeAttackType.Default);
            MeleeDataDictionary = TryToParseDictionary(meleeDataDictionary);
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter)), IxmeZa.CustomLabel("밀리 캐릭터 타입")]
        public MeleeAttackType MeleeAttackType { get; private set; }

        [JsonProperty, IxmeZa.Visible("")]
        public Dictionary<MeleeAttackType, MeleeAttack> MeleeDataDictionary { get; private set; }

        [JsonIgnore, LineHeader("현재 공격 데이터", false, "#B4B4B499", "#ffffff20")]
        public MeleeAttack CurrentMeleeData
        {
            get
            {
                // Passing true means a missing entry is copied in from the fallback, so the
                // returned object stays in MeleeDataDictionary.
                return GetData(MeleeAttackType, true);
            }
            set
            {
                MeleeDataDictionary[MeleeAttackType] = value;
            }
        }

        protected override Dictionary<MeleeAttackType, MeleeAttack> GetDictioanry()
        {
            return MeleeDataDictionary;
        }

        protected override Dictionary<MeleeAttackType, MeleeAttack> GetDefaultDictioanry()
        {
            // GetData may add new entries to the dictionary returned here.
            var presentationData = DB.CardDataRepository.GetCardPresentationData("Default");
            return presentationData.Common.MeleeData.MeleeDataDictionary;
        }
    }

}
