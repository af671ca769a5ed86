/*
 * Maps enum keys to values by keeping each key's 32-bit integer in an inner Dictionary<int,
 * TValue>. Lookups, adds and removals all pass through ToInternalKey first. Keys and the
 * enumerator's Current pass through ToExternalKey. Behavior on missing or duplicate keys therefore
 * matches Dictionary itself. The explicit interface members reuse the public methods, so
 * IDictionary, ICollection and IReadOnlyDictionary callers see the same entries.
 */
using System;
using System.Collections.Generic;
using SC = System.Collections;
using MI = System.Runtime.CompilerServices.MethodImplAttribute;
using MIO = System.Runtime.CompilerServices.MethodImplOptions;

namespace Melvezo
{
    /// <summary>
    /// Dictionary keyed by enum values stored as their 32-bit integer form in Raw, like EnumHashSet;
    /// keys cross through ToInternalKey on the way in and ToExternalKey on the way out.
    /// Json.NET reads and writes it as any IDictionary&lt;TKey, TValue&gt; (enum names as keys).
    /// </summary>
    public class EnumDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
        where TKey : struct
    {
        /// <summary>
        /// Readonly only fixes the reference: entries can still be changed here directly with int
        /// keys, skipping the enum conversion.
        /// </summary>
        public readonly Dictionary<int, TValue> Raw;

        [MI (MIO.NoInlining)] public EnumDictionary ( ) { Raw = new Dictionary<int, TValue> ( ); }
        /// <summary>
        /// Goes through Add, so a duplicate key in collection throws ArgumentException part way
        /// through filling.
        /// </summary>
        [MI (MIO.NoInlining)] public EnumDictionary (IEnumerable<KeyValuePair<TKey, TValue>> collection) : this ( ) { foreach (var pair in collection) Add (pair.Key, pair.Value); }

        public int                      Count      { [MI (MIO.NoInlining)] get { return Raw.Count; } }

        public TValue this[TKey key]
        {
            // Throws KeyNotFoundException when the key's integer is absent; the setter adds or
            // overwrites instead.
            [MI (MIO.NoInlining)] get { return Raw[ToInternalKey (key)]; }
            [MI (MIO.NoInlining)] set { Raw[ToInternalKey (key)] = value; }
        }

        /// <summary>
        /// Unlike the indexer setter, a key already present throws rather than overwriting.
        /// </summary>
        [MI (MIO.NoInlining)] public void Add         (TKey key, TValue value) { Raw.Add (ToInternalKey (key), value); }
        [MI (MIO.NoInlining)] public void Clear       ( ) { Raw.Clear ( ); }
        [MI (MIO.NoInlining)] public bool ContainsKey (TKey key) { return Raw.ContainsKey (ToInternalKey (key)); }
        [MI (MIO.NoInlining)] public bool ContainsValue (TValue value) { return Raw.ContainsValue (value); }
        [MI (MIO.NoInlining)] public bool Remove      (TKey key) { return Raw.Remove (ToInternalKey (key)); }
        [MI (MIO.NoInlining)] public bool TryGetValue (TKey key, out TValue value) { return Raw.TryGetValue (ToInternalKey (key), out value); }

        /// <summary>
        /// Keys converted back to enum values, in Raw's order.
        /// </summary>
        public IEnumerable<TKey>        Keys       { [MI (MIO.NoInlining)] get { foreach (int key in Raw.Keys) yield return ToExternalKey (key); } }
        /// <summary>
        /// Returns Raw's live value view; its order matches Keys because both walk Raw.
        /// </summary>
        public Dictionary<int, TValue>.ValueCollection Values { [MI (MIO.NoInlining)] get { return Raw.Values; } }

        /// <summary>
        /// Returns the struct enumerator so foreach over this type avoids boxing.
        /// </summary>
        [MI (MIO.NoInlining)] public Enumerator GetEnumerator ( ) { return new Enumerator (Raw.GetEnumerator ( )); }

        public struct Enumerator : SC.IEnumerator, IDisposable, IEnumerator<KeyValuePair<TKey, TValue>>
        {
            private Dictionary<int, TValue>.Enumerator enumerator;

            [MI (MIO.NoInlining)] internal Enumerator (Dictionary<int, TValue>.Enumerator enumerator_) { enumerator = enumerator_; }

            public KeyValuePair<TKey, TValue> Current
            {
                // Builds a fresh pair on every read, converting the stored int back to TKey; the
                // value is passed through as stored.
                [MI (MIO.NoInlining)] get { var raw = enumerator.Current; return new KeyValuePair<TKey, TValue> (ToExternalKey (raw.Key), raw.Value); }
            }

            [MI (MIO.NoInlining)] public void Dispose  ( ) { enumerator.Dispose ( ); }
            [MI (MIO.NoInlining)] public bool MoveNext ( ) { return enumerator.MoveNext ( ); }

            object SC.IEnumerator.Current { [MI (MIO.NoInlining)] get { return Current; } }
            [MI (MIO.NoInlining)] void SC.IEnumerator.Reset ( ) { ((SC.IEnumerator) enumerator).Reset ( ); }
        }

        #region interface..

        /// <summary>
        /// Copies the keys into a new List on each call, so changes to the returned collection do
        /// not reach the dictionary.
        /// </summary>
        ICollection<TKey>   IDictionary<TKey, TValue>.Keys   { get { return new List<TKey> (Keys); } }
        ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return Raw.Values; } }
        IEnumerable<TKey>   IReadOnlyDictionary<TKey, TValue>.Keys   { get { return Keys; } }
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values { get { return Raw.Values; } }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly { get { return false; } }

        void ICollection<KeyValuePair<TKey, TValue>>.Add (KeyValuePair<TKey, TValue> item) { Add (item.Key, item.Value); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains (KeyValuePair<TKey, TValue> item)
        {
            // A pair counts as contained only if the key exists and its value is equal under the
            // default comparer; a key mapped to a different value gives false.
            return TryGetValue (item.Key, out TValue value) && EqualityComparer<TValue>.Default.Equals (value, item.Value);
        }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove (KeyValuePair<TKey, TValue> item)
        {
            // Removes only after a full match, so a pair whose key exists with another value
            // leaves the entry in place.
            return ((ICollection<KeyValuePair<TKey, TValue>>) this).Contains (item) && Remove (item.Key);
        }
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo (KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Writes entries from arrayIndex on in enumeration order; an array shorter than that
            // needs throws IndexOutOfRangeException after earlier slots are filled.
            foreach (var pair in this) array[arrayIndex++] = pair;
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator ( ) { return GetEnumerator ( ); }
        SC.IEnumerator SC.IEnumerable.GetEnumerator ( ) { return GetEnumerator ( ); }

        #endregion

        /// <summary>
        /// Both conversions go through BitConvert, and keys round-trip only if ToExternalKey
        /// inverts ToInternalKey.
        /// </summary>
        [MI (MIO.NoInlining)] static int  ToInternalKey (TKey item) { return BitConvert.Enum32ToInt (item); }
        [MI (MIO.NoInlining)] static TKey ToExternalKey (int item)  { return BitConvert.IntToEnum32<TKey> (item); }
    }
}
