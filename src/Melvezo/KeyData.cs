/*
 * Holds a serializable list of string key/value pairs, kept sorted by string.Compare on the key so
 * lookups can use binary search. Add methods append and then re-sort the list. Find, FindKeyValue
 * and FindIndex all search with the one static probe object. Typed getters look up the text, parse
 * it through ConvertEx, and fall back to zero or identity when the text is missing or empty. Tag
 * keys are ordinary entries whose key starts with '#'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    [Serializable]
    public class KeyData
    {
        [Serializable]
        public class KeyValue
        {
            public string Key;
            public string Value;
        }

        public string IsntanceName;
        public string PrefabName;
        /// <summary>
        /// Search probe shared by every KeyData instance. Only its Key is overwritten before each
        /// BinarySearch.
        /// </summary>
        private static KeyValue bsKv = new KeyValue();
        private static IComparer<KeyValue> comparer = new Comparer();
        /// <summary>
        /// Must stay sorted by the comparer: BinarySearch in Find, FindKeyValue and FindIndex gives
        /// unreliable results if entries are put into this public list out of order.
        /// </summary>
        public List<KeyValue> KeyValues = new List<KeyValue>();
        
        /// <summary>
        /// Returns false and changes nothing when the key already exists. Otherwise it adds the key
        /// with a null Value and re-sorts.
        /// </summary>
        public bool AddKey(string key)
        {
            KeyValue kv = FindKeyValue(key);
            if (kv != null)
            {
                return false;
            }

            kv = new KeyValue();
            kv.Key = key;
            KeyValues.Add(kv);
            KeyValues.Sort(comparer);
            return true;
        }

        public bool AddTagKey(string key, string value)
        {
            // A '#' is prefixed when missing, so AddTagKey("hp", "5") stores key "#hp". Unlike
            // AddKey, an existing key gets its value overwritten, although the method still
            // returns false.
            if (!key.StartsWith("#"))
            {
                key = '#' + key;
            }

            KeyValue kv = FindKeyValue(key);
            if (kv != null)
            {
                kv.Value = value;
                return false;
            }

            kv = new KeyValue();
            kv.Key = key;
            kv.Value = value;
            KeyValues.Add(kv);
            KeyValues.Sort(comparer);
            return true;
        }

        public string Find(string key)
        {
            bsKv.Key = key;
            int index = KeyValues.BinarySearch(bsKv, comparer);
            // Returns null both for an absent key and for a present key whose Value is null.
            return (index >= 0) ? KeyValues[index].Value : null;
        }

        /// <summary>
        /// Scans linearly in sorted order, so the first match wins. With keys "#a.pos" and
        /// "#b.pos", FindSurfix(".pos") returns the value of "#a.pos".
        /// </summary>
        public string FindSurfix(string surfix)
        {
            for (int i = 0; i < KeyValues.Count; ++i)
            {
                var kv = KeyValues[i];
                if (kv.Key.EndsWith(surfix))
                {
                    return kv.Value;
                }
            }

            return null;
        }

        public KeyValue FindKeyValue(string key)
        {
            bsKv.Key = key;
            int index = KeyValues.BinarySearch(bsKv, comparer);
            return (index >= 0 ? KeyValues[index] : null);
        }

        public string GetString(string key)
        {
            string value = Find(key);
            // Maps both an absent key and a null value to an empty string.
            return value ?? string.Empty;
        }

        public Vector2 GetVector2(string key)
        {
            string text = Find(key);
            // A missing or empty value returns Vector2.zero without calling the parser.
            return (!text.IsNullOrEmpty()) ? ConvertEx.ToVector2(text) : Vector2.zero;
        }

        public Vector3 GetVector3(string key)
        {
            string text = Find(key);
            return (!text.IsNullOrEmpty()) ? ConvertEx.ToVector3(text) : Vector3.zero;
        }

        public Vector4 GetVector4(string key)
        {
            string text = Find(key);
            return (!text.IsNullOrEmpty()) ? ConvertEx.ToVector4(text) : Vector4.zero;
        }

        public Quaternion GetQuaternion(string key)
        {
            string text = Find(key);
            // Falls back to Quaternion.identity, not an all-zero quaternion.
            return (!text.IsNullOrEmpty()) ? ConvertEx.ToQuaternion(text) : Quaternion.identity;
        }

        /// <summary>
        /// Only updates a key that already exists; it never adds one, and returns false for a
        /// missing key.
        /// </summary>
        public bool Set(string key, string value)
        {
            KeyValue kv = FindKeyValue(key);
            if (kv == null)
            {
                return false;
            }

            kv.Value = value;
            return true;
        }

        public bool RemoveKey(string key)
        {
            int index = FindIndex(key);
            if (index < 0)
            {
                return false;
            }

            // RemoveAt keeps the remaining entries in order, so no re-sort is needed.
            KeyValues.RemoveAt(index);
            return true;
        }

        private int FindIndex(string key)
        {
            bsKv.Key = key;
            return KeyValues.BinarySearch(bsKv, comparer);
        }
        
        /// <summary>
        /// Orders entries by string.Compare on Key. Add, find and remove all depend on this one
        /// ordering matching the list's actual order.
        /// </summary>
        private class Comparer : IComparer<KeyValue>
        {
            public int Compare(KeyValue l, KeyValue r)
            {
                return string.Compare(l.Key, r.Key);
            }
        }
    }
}
