/*
 * Read-only lookup tables loaded from JSON objects, keyed at one, two or three levels. Each
 * variant is built only through its static Load or Deserialize, because the constructors are
 * private. Newtonsoft.Json turns the whole document into nested dictionaries, which then answer
 * lookups. A missing key at any level gives null from Get instead of an exception. Key queries for
 * an absent outer key return null, and Values walks every level lazily.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel
{
    public class JsonSheet<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// Holds whatever Deserialize produced. A JSON document that is just null deserializes to
        /// null, and every member then throws NullReferenceException.
        /// </summary>
        private readonly IDictionary<TKey, TValue> dic;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private JsonSheet(IDictionary<TKey, TValue> dic)
        {
            this.dic = dic;
        }

        public IEnumerable<TKey> Keys
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return dic.Keys;
            }
        }

        public IEnumerable<TValue> Values
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The projection is lazy and reads the live dictionary each time it is enumerated.
                return dic.Select(x => x.Value);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TValue Get(TKey key)
        {
            // The class constraint on TValue allows null as the not-found result. A key stored
            // with a JSON null value also returns null, so Get cannot tell the two cases apart.
            TValue value = null;
            dic.TryGetValue(key, out value);
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Unlike Get, this tells a missing key (false) apart from a key stored with null
            // (true, with value null).
            return dic.TryGetValue(key, out value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dump()
        {
            foreach (var kv in dic)
            {
                // Prints one tab-separated line per entry, with the value re-serialized using the
                // default JsonConvert settings. For example, key 5 prints "5", a tab, then the
                // value's JSON.
                System.Console.WriteLine($"{kv.Key}\t{Newtonsoft.Json.JsonConvert.SerializeObject(kv.Value)}");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey, TValue> Load(string path)
        {
            // Errors from reading the file, such as a missing path, propagate to the caller.
            string str = System.IO.File.ReadAllText(path);
            return Deserialize(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey, TValue> Deserialize(string str)
        {
            // The top-level JSON must be an object whose property names Newtonsoft.Json can
            // convert to TKey.
            return new JsonSheet<TKey, TValue>(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(str));
        }
    }

    public class JsonSheet<TKey1, TKey2, TValue> where TValue : class
    {
        /// <summary>
        /// Each outer key maps to its own inner table. When reading, Newtonsoft.Json creates a
        /// Dictionary for each IDictionary-typed inner map.
        /// </summary>
        private readonly IDictionary<TKey1, IDictionary<TKey2, TValue>> dic;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private JsonSheet(IDictionary<TKey1, IDictionary<TKey2, TValue>> dic)
        {
            this.dic = dic;
        }

        public IEnumerable<TKey1> Keys1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return dic.Keys;
            }
        }

        public IEnumerable<TValue> Values
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Flattens all inner values in enumeration order. For example,
                // {"a":{"x":1,"y":2},"b":{"z":3}} yields three values.
                return dic.SelectMany(x => x.Value.Select(y => y.Value));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<TKey2> Keys2(TKey1 key1)
        {
            IDictionary<TKey2, TValue> d = null;
            dic.TryGetValue(key1, out d);
            // Null means the outer key is absent. An outer key whose inner map is empty returns an
            // empty sequence, not null.
            if (d == null)
            {
                return null;
            }
            return d.Keys;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TValue Get(TKey1 key1, TKey2 key2)
        {
            IDictionary<TKey2, TValue> d = null;
            TValue value = null;
            // The inner lookup runs only when the outer key exists. A miss at either level leaves
            // value null.
            if (dic.TryGetValue(key1, out d))
            {
                d.TryGetValue(key2, out value);
            }
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey1, TKey2, TValue> Load(string path)
        {
            string str = System.IO.File.ReadAllText(path);
            return Deserialize(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey1, TKey2, TValue> Deserialize(string str)
        {
            // The JSON must nest objects two deep, for example {"a":{"x":{...}}}, with names
            // convertible to TKey1 and then TKey2.
            return new JsonSheet<TKey1, TKey2, TValue>(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<TKey1, IDictionary<TKey2, TValue>>>(str));
        }
    }

    public class JsonSheet<TKey1, TKey2, TKey3, TValue> where TValue : class
    {
        /// <summary>
        /// Three nested levels: outer key, then middle key, then inner key to the value.
        /// </summary>
        private readonly IDictionary<TKey1, IDictionary<TKey2, IDictionary<TKey3, TValue>>> dic;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private JsonSheet(IDictionary<TKey1, IDictionary<TKey2, IDictionary<TKey3, TValue>>> dic)
        {
            this.dic = dic;
        }

        public IEnumerable<TKey1> Keys1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return dic.Keys;
            }
        }

        public IEnumerable<TValue> Values
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // For example, {"a":{"x":{"k":1},"y":{"k":2}}} yields two values, one from each
                // middle table.
                return dic.SelectMany(x => x.Value.SelectMany(y => y.Value.Select(z => z.Value)));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<TKey2> Keys2(TKey1 key1)
        {
            IDictionary<TKey2, IDictionary<TKey3, TValue>> d = null;
            dic.TryGetValue(key1, out d);
            if (d == null)
            {
                return null;
            }
            return d.Keys;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<TKey3> Keys3(TKey1 key1, TKey2 key2)
        {
            IDictionary<TKey2, IDictionary<TKey3, TValue>> d = null;
            // Returns null when either key1 or key2 is missing, so callers must check before
            // enumerating.
            if(dic.TryGetValue(key1, out d))
            {
                IDictionary<TKey3, TValue> dd = null;
                d.TryGetValue(key2, out dd);
                if (dd == null)
                {
                    return null;
                }
                return dd.Keys;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TValue Get(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            IDictionary<TKey2, IDictionary<TKey3, TValue>> d = null;
            TValue value = null;
            if (dic.TryGetValue(key1, out d))
            {
                IDictionary<TKey3, TValue> dd = null;
                // Each level is entered only if the one above it matched. Otherwise value keeps
                // its initial null.
                if(d.TryGetValue(key2, out dd))
                {
                    dd.TryGetValue(key3, out value);
                }
            }
            return value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey1, TKey2, TKey3, TValue> Load(string path)
        {
            string str = System.IO.File.ReadAllText(path);
            return Deserialize(str);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static JsonSheet<TKey1, TKey2, TKey3, TValue> Deserialize(string str)
        {
            // The JSON must nest objects three deep, and each level's property names must convert
            // to the matching key type.
            return new JsonSheet<TKey1, TKey2, TKey3, TValue>(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<TKey1, IDictionary<TKey2, IDictionary<TKey3, TValue>>>>(str));
        }
    }
}
