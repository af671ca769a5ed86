/*
 * Inspector-editable string-to-string map. Entries are edited as Container pairs in ContainerList,
 * and the first read while the inner Dictionary is empty copies them in through Initialize. Get
 * and TryGetValue convert the stored string to the requested type with Convert.ChangeType.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen
{
    using StringDictionary = Dictionary<string, string>;

    [System.Serializable]
    public class SerializableDictionary
    {
        [LabelText(@"  ")]
        [SerializeField] public Container[] ContainerList; // 사용하지마!

        /// <summary>
        /// Shows whether the copy from ContainerList has happened; with an empty ContainerList it
        /// stays 0, so every read runs Initialize again.
        /// </summary>
        private int innerCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.innerDictionary.Count; }
        }

        //
        // 내부
        //
        private StringDictionary Dictionary {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (innerCount == 0) ? Initialize() : this.innerDictionary; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsKey(string key)
        {
            return this.Dictionary.ContainsKey(key);
        }

        public int Count {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Dictionary.Count; }
        }

        public ICollection<string> Keys {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Dictionary.Keys; }
        }

        public ICollection<string> Values {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Dictionary.Values; }
        }

        //
        // 내부 변수
        //
        private readonly StringDictionary innerDictionary = new StringDictionary();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringDictionary Initialize()
        {
            // Dictionary.Add throws on a key already present, so two Containers with the same Key
            // make Initialize throw.
            foreach(Container data in ContainerList)
            {
                string key = data.Key;
                string value = data.Value;

                this.innerDictionary.Add(key, value);
            }
            return this.innerDictionary;
        }

        public string this[string key] {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Dictionary[key]; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Get<T>(string key)
        {
            if(innerCount == 0)
            {
                Initialize();
            }

            if(this.innerDictionary.ContainsKey(key))
            {
                // Example: a stored "12" read as Get<int> gives 12; a string the type can't parse
                // throws instead of giving a default.
                return (T) System.Convert.ChangeType(this.innerDictionary[key], typeof(T));
            }

            UnityEngine.Debug.LogError(key + "키가 없음");

            return (T) System.Convert.ChangeType(null, typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetValue<T>(string key, out T value, bool debug = false)
        {
            if(innerCount == 0) // Data Loaded가 되지 않은 상태
            {
                Initialize();
            }

            if(this.innerDictionary.ContainsKey(key))
            {
                value = (T) System.Convert.ChangeType(this.innerDictionary[key], typeof(T));
                return true;
            }

            // A missing key gives the default for T and returns false.
            value = default(T);
            // The missing key is logged only when debug is true; otherwise the miss is silent.
            if(debug) UnityEngine.Debug.LogError(key + "does not exist");
            return false;
        }

        [System.Serializable]
        public class Container
        {
            /// <summary>
            /// Key and Value share one Inspector row, each at half width with a 40-pixel label.
            /// </summary>
            [LabelWidth(40)]
            [HorizontalGroup(0.5f)] [SerializeField] public string Key;

            [SerializeField]
            [LabelWidth(40)]
            [HorizontalGroup(0.5f)] public string Value;
        }
    }
}
